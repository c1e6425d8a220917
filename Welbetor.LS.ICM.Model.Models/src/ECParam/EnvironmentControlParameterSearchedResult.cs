/*
 * Finds, loads and saves environment-control parameter XML files. SearchAll lists the *.xml files
 * of one directory and loads each through Load, which hands the root element to
 * EnvironmentControlParameter.CreateInstance; it then records the file path on the result. Save
 * writes the output of GetXElement under the schema namespace. LoadAllXmlFilesFromDir merges
 * several files into the document of the first one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Welbetor.LS.ICM.Model.Models.ECParam
{
	using global::Welbetor.LS.ICM.Util;
	using System.Xml.Linq;

	public class EnvironmentControlParameterSearchedResult
	{
		/// <summary>
		/// EnvironmentControlParameter物件，細節參考每個子類別屬性
		/// </summary>
		public EnvironmentControlParameter Parameter { get; set; }

		public FileInfo ResultFileInfo { get; set; }

		/// <summary>
		/// 如果有錯誤會同時passin錯誤原因
		/// </summary>
		public string Message { get; set; }
	}

	public class EnvironmentControlParameterIO
	{
		#region EnvironmentControlParameter IO
		public static List<EnvironmentControlParameterSearchedResult> SearchAll(string dirPath)
		{
			List<EnvironmentControlParameterSearchedResult> list = new List<EnvironmentControlParameterSearchedResult>();
			// A missing directory gives an empty list rather than an exception.
			if (!Directory.Exists(dirPath))
			{
				return list;
			}
			var files = Directory.EnumerateFiles(dirPath, "*.xml").Select(file => file);
			foreach (var result in files)
			{
				EnvironmentControlParameterSearchedResult item = new EnvironmentControlParameterSearchedResult();
				try
				{
					item.Message = "Init";
					item.ResultFileInfo = new FileInfo(result);
					item.Parameter = Load(result);
					item.Parameter.FilePath = result;
					item.Message = "OK";
					// Only files that load without an exception are added; the loop carries on
					// with the next file after any failure.
					list.Add(item);
				}
				catch (Exception ex)
				{
					item.Message = "Error: " + ex.Message;
				}
			}

			return list;
		}

		public static EnvironmentControlParameter Load(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return null;
			}

			XDocument doc = XDocument.Load(filePath);
			// The namespace is taken from the root, so the root must be named
			// EnvironmentControlParameter in whatever namespace the file uses. Otherwise Element
			// returns null and CreateInstance fails on it.
			XNamespace ns = doc.Root.Name.Namespace;
			return EnvironmentControlParameter.CreateInstance(doc.Element(ns + "EnvironmentControlParameter"), ns);
		}

		public static void Save(EnvironmentControlParameter param, string path)
		{
			var doc = new XDocument(param.GetXElement("http://www.icm-schema.example/LSC/ICMSchema/1.0"));
			var dirPath = Path.GetDirectoryName(path);
			// Missing parent directories are created before writing.
			if (!Directory.Exists(dirPath))
			{
				Directory.CreateDirectory(dirPath);
			}
			doc.Root.Save(path);
		}

		/// <summary>
		/// open a directory and put all xml in the dir to a single document
		/// </summary>
		/// <param name="dirPath"></param>
		/// <returns></returns>
		public static XDocument LoadAllXmlFilesFromDir(string dirPath)
		{
			// Directory.EnumerateFiles throws when dirPath does not exist, unlike in SearchAll.
			// With no xml files the result is null.
			var files = Directory.EnumerateFiles(dirPath, "*.xml").Select(file => file);
			XDocument doc = null;
			foreach (var filePath in files)
			{
				if (doc == null)
				{
					// The first file becomes the base document; the remaining files are added to it
					// below.
					doc = LoadXDoc(filePath);
					continue;
				}
				// Elements() on an XDocument yields its root element, so each later file's whole
				// root is nested under the first root. For example, <R><x/></R> plus <R><y/></R>
				// gives <R><x/><R><y/></R></R>.
				doc.Root.Add(LoadXDoc(filePath).Elements());
			}
			return doc;
		}

		/// <summary>
		/// if not exist return null
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static XDocument LoadXDoc(string filePath)
		{
			if (!File.Exists(filePath))
			{
				return null;
			}

			return XDocument.Load(filePath);
		}
		#endregion
	}
}
