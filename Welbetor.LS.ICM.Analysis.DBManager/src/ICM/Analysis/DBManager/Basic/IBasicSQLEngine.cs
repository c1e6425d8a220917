using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// 하위 SQLEngine이 구현해야 할 내용
    /// </summary>
    internal interface IBasicSQLEngine
    {
        /// <summary>
        /// Database File 경로
        /// </summary>
        string DatabasePath { get; }
        
        /// <summary>
        /// 타입에 맞는 문자열 형태로 변환
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        string CastValue(Type type, object value);

        /// <summary>
        /// 타입에 맞는 문자열 형태로 변환
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <param name="escapeWildCard"></param>
        /// <returns></returns>
        string CastValue(Type type, object value, string prefix, string suffix, bool escapeWildCard);

        /// <summary>
        /// 타입에 맞는 문자열 형태로 변환
        /// </summary>
        /// <param name="cv"></param>
        /// <returns></returns>
        string CastValue(ColumnValue cv);

        /// <summary>
        /// 타입에 맞는 문자열 형태로 변환
        /// </summary>
        /// <param name="cv"></param>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <param name="escapeWildCard"></param>
        /// <returns></returns>
        string CastValue(ColumnValue cv, string prefix, string suffix, bool escapeWildCard);

        /// <summary>
        /// 데이터베이스 연결 테스트
        /// </summary>
        /// <param name="dbPath">dbPath</param>
        /// <returns>true : 연결됨 / false : 연결안됨</returns>
        bool CheckConnect(string dbPath);

        /// <summary>
        /// 데이터베이스 연결 테스트
        /// </summary>
        /// <param name="dbPath">dbPath</param>
        /// <param name="password">password</param>
        /// <returns>true : 연결됨 / false : 연결안됨</returns>
        bool CheckConnect(string dbPath, string password);

        /// <summary>
        /// Database 생성
        /// </summary>
        /// <param name="dbPath"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        bool CreateDB(string dbPath, string password);

        /// <summary>
        /// SQL Server용 테이블 생성 스크립트를 수행한다.
        /// </summary>
        /// <param name="structure">테이블 정보</param>
        /// <returns></returns>
        bool CreateTable(TableStructure structure);

        /// <summary>
        /// SQL Server DB 테이블에 인덱스 생성
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="structure"></param>
        /// <returns></returns>
        bool CreateTableIndex(string tableName, IndexStructure structure);

        /// <summary>
        /// DB 해제
        /// </summary>
        void Dispose();

        /// <summary>
        /// SQL문 실행
        /// <para>Select 문의 경우에만 사용.</para>
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        DbDataReader ExecuteReader(string sql);

        /// <summary>
        /// Insert SQL文作成し返す
        /// </summary>
        /// <param name="tableName">テーブル名前</param>
        /// <param name="columnValueList">ColumnValueオブジェクトのリスト</param>
        /// <returns>Insert SQL文字列</returns>
        string GetInsertString(string tableName, List<IColumnValue> columnValueList);

        /// <summary>
        /// Table Name Get
        /// </summary>
        /// <returns></returns>
        List<string> GetTableName();

        /// <summary>
        /// 트랜젝션 시작
        /// </summary>
        /// <param name="changeSystemTableFlag">True이면 DBInfo, LinkInfo 같은 시스템 테이블의 내용을 변경하여도 OK.(일반 분석 프로그램에서는 False)</param>
        void BeginTransaction(bool changeSystemTableFlag);

        /// <summary>
        /// 트랜젝션 시작
        /// </summary>
        void BeginTransaction();
        
        /// <summary>
        /// Transaction Commit
        /// </summary>
        void Commit();

        /// <summary>
        /// Transaction Rollback
        /// </summary>
        void Rollback();

        /// <summary>
        /// SQL문 실행
        /// </summary>
        /// <param name="sqlSentence">SQL문</param>
        /// <returns>영향을 받은 Row의 수</returns>
        int? SendSql(string sqlSentence);

        /// <summary>
        /// SQL문 실행
        /// </summary>
        /// <param name="sqlSentence">SQL문</param>
        /// <param name="ex">예외</param>
        /// <returns>영향을 받은 Row의 수. 실패할 경우 null</returns>
        int? SendSql(string sqlSentence, ref Exception ex);

        /// <summary>
        /// SQL문 실행
        /// </summary>
        /// <param name="sqlSentence">SQL문</param>
        /// <param name="table">결과가 들어감</param>
        /// <returns>영향을 받은 Row의 수. 조회의 경우 -1이 나올 수 있음.</returns>
        int? SendSql(string sqlSentence, out DataTable table);

        /// <summary>
        /// SQL문 실행
        /// </summary>
        /// <param name="sqlSentence">SQL문</param>
        /// <param name="table">결과가 들어감</param>
        /// <param name="ex">예외</param>
        /// <returns>영향을 받은 Row의 수. 실패할 경우 null. 조회의 경우 -1이 나올 수 있음.</returns>
        int? SendSql(string sqlSentence, out DataTable table, ref Exception ex);
        
        /// <summary>
        /// 테이블에 Insert 수행하는 Primitive
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnValueList"></param>
        /// <returns></returns>
        bool Insert(string tableName, List<IColumnValue> columnValueList);

        /// <summary>
        /// 테이블에 Insert 수행하는 Primitive
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnValueList"></param>
        /// <param name="insertID">추가된 Identity 정보</param>
        /// <returns></returns>
        bool Insert(string tableName, List<IColumnValue> columnValueList, ref long insertID);

        /// <summary>
        /// 테이블에 Insert 수행하는 Primitive
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="staticValueDic"></param>
        /// <param name="valueDic"></param>
        void Insert(string tableName, Dictionary<ColumnStructure, object> staticValueDic, Dictionary<ColumnStructure, Array> valueDic);

        /// <summary>
        /// DB에서 테이블을 조회한다.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="table"></param>
        /// <param name="selectList">조회하길 원하는 컬럼명 리스트. null이면 전체</param>
        /// <param name="whereStr">빼고 싶은 query만 남김. Where절이 없을 경우 null for All 참조</param>
        /// <param name="orderbyList">정렬 조건</param>
        /// <returns></returns>
        bool Select(string tableName, out DataTable table, List<string> selectList, string whereStr, List<string> orderbyList);

        /// <summary>
        /// DB에서 테이블을 조회한다.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool Select(string tableName, out DataTable table);
    }
}
