using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.ImageLib;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;

namespace Welbetor.LS.ICM.ActionList.AnalysisComponent
{
    /// <summary>
    /// Tile Only 분석 전용 컴포넌트.
    /// <para>WAF/Si -> Tile의 상세 정보를 입력하고, 가로세로 타일의 조각 수를 나타내는 WAFSiManage 속성을 설정해야한다.</para>
    /// </summary>
    public class AnalysisTile : AnalysisComponent
    {
        /// <summary>
        /// Exec shown here does not read this value.
        /// </summary>
        private WAFSiManage wafsiManage;
        /// <summary>
        /// Tile 관련 속성을 저장한 편집 정보.
        /// <para>WAF/Si -> Tile 정보를 입력하고, 가로세로 각각 타일의 조각 수를
        /// 구할 수 있는 WAFSiManage 개체</para>
        /// </summary>
        public WAFSiManage WAFSiManage
        {
            get { return wafsiManage; }
            set { wafsiManage = value; }
        }
        /// <summary>
        /// 이미지 분석기.
        /// </summary>
        public ImageAnalyzer ImageAnalyzer { get; set; }
        /// <summary>
        /// 이미지 데이터베이스.
        /// </summary>
        public ImageDatabase ImageDatabase { get; set; }
        /// <summary>
        /// 분석 미리보기 데이터.
        /// </summary>
        public Models.ModelData.Primitive.IAnalysisPreviewData IAnalysisPreviewData { get; set; }

        /// <summary>
        /// 단일 필드 이미지 맵을 하나로 만드는 분석을 실행한다.
        /// </summary>
        /// <param name="index">분석 인덱스.</param>
        /// <returns></returns>
        public override ExecAnalysisResult Exec(int index)
        {
            // The index is ignored and OK is always returned. WAFSiManage, ImageAnalyzer and
            // ImageDatabase are not used in this method.
            return base.Exec();
        }
    }
}
