/*
 * Wraps a feature database behind static factories that either create a new file or open an
 * existing one, with or without a password. Each factory throws a plain Exception when the file
 * check or the underlying call fails. Each builds a fresh instance and hands the path and password
 * to its inherited FeatureDataBase member, so callers only get back instances whose create or
 * connect call returned true. Initialize then passes a protocol and function list straight to that
 * same member.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.SQLite;

namespace PFAUnitTestDBManager
{
    public class TestFeatureDB : FeatureDB
    {
        /// <summary>
        /// create database
        /// </summary>
        public static TestFeatureDB Create(string path)
        {
            // Create refuses a path that already exists rather than overwriting it; Open below
            // does the reverse and requires the file to exist.
            if (File.Exists(path))
            {
                throw new Exception("File already exists.");
            }

            TestFeatureDB db = new TestFeatureDB();

            if (!db.FeatureDataBase.CreateDB(path))
            {
                throw new Exception("Create database error.");
            }

            return db;
        }

        /// <summary>
        /// create database
        /// </summary>
        public static TestFeatureDB Create(string path, string password)
        {
            if (File.Exists(path))
            {
                throw new Exception("File already exists.");
            }

            TestFeatureDB db = new TestFeatureDB();

            if (!db.FeatureDataBase.CreateDB(path, password))
            {
                throw new Exception("Create database error.");
            }

            return db;
        }

        /// <summary>
        /// open database
        /// </summary>
        public static TestFeatureDB Open(string path)
        {
            if (!File.Exists(path))
            {
                throw new Exception("File not found.");
            }

            TestFeatureDB db = new TestFeatureDB();

            // A false result from the connect check becomes an exception, so Open never returns an
            // instance that failed to connect.
            if(!db.FeatureDataBase.CheckConnect(path))
            {
                throw new Exception("Open database error.");
            }

            return db;
        }

        /// <summary>
        /// open database
        /// </summary>
        public static TestFeatureDB Open(string path, string password)
        {
            if (!File.Exists(path))
            {
                throw new Exception("File not found.");
            }

            TestFeatureDB db = new TestFeatureDB();
            
            if(!db.FeatureDataBase.CheckConnect(path, password))
            {
                throw new Exception("Open database error.");
            }

            return db;
        }

        /// <summary>
        /// Returns the ResultObj from FeatureDataBase unchanged and adds no checks of its own.
        /// </summary>
        public ResultObj Initialize(AnalysisProtocol protocol, List<GroupFunctionType> function)
        {
            return FeatureDataBase.Initialize(protocol, function);
        }
    }
}
