/*
 * Static helpers for paths and files. They copy matched files into a mirrored subfolder and turn
 * absolute paths into relative ones, either by string removal or through file URIs built by
 * CreateFileUri. They also validate and clean file names against the platform's invalid-character
 * list, grant Modify rights on a file, create temp files, probe read/write access and delete with
 * retries. The only shared state is the read-only InvalidCharsOfFile array, which the name checks
 * use and which RemoveInvalidCharAndCheckLength reaches through RemoveInvalidChar. Failures are
 * handled per method: some throw, AddFilePermissionForModify hands the exception back through an
 * out parameter, and CheckFileAccess and GetTempFileName swallow errors.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;


namespace Welbetor.LS.ICM.Util
{
  public class FileUtil
  {
    /// <summary>
    /// Computed once from Path.GetInvalidFileNameChars; CheckInvalidCharInFileName and
    /// RemoveInvalidChar read this same list, so they agree on what is invalid.
    /// </summary>
    private static readonly char[] InvalidCharsOfFile = Path.GetInvalidFileNameChars();
    public static string Error_InvalidChar_Message { get => "Invalid character is used."; }

    /// <summary>
    /// Copies, without recursing, the files in sourceDir\subPath whose names match fileName into
    /// destDir\subPath, creating the target folder first and overwriting files of the same name.
    /// fileName is a GetFiles search pattern, so wildcards such as *.xml work. A missing source
    /// folder makes GetFiles throw.
    /// </summary>
    public static void CopyFileSourceToTestDir(string sourceDir, string destDir, string subPath, string fileName)
    {
      string sourcedir = Path.Combine(sourceDir, subPath);
      string destdir = Path.Combine(destDir, subPath);

      //存在しない場合はフォルダ作成
      if (!Directory.Exists(destdir))
      {
        Directory.CreateDirectory(destdir);
      }

      //from
      DirectoryInfo d = new DirectoryInfo(sourcedir);

      foreach (FileInfo file in d.GetFiles(fileName))
      {
        string dest = Path.Combine(destdir, file.Name);
        file.CopyTo(dest, true);
      }
    }

    /// <summary>
    /// Removes parentPath plus one separator from subFolderPath by ordinal string replacement, then
    /// trims trailing separators. Example: parent C:\data and sub C:\data\img\01\ give img\01. When
    /// subFolderPath does not contain the parent, it comes back unchanged apart from the trimmed
    /// ending.
    /// </summary>
    public static string GetRelativePath(string parentPath, string subFolderPath)
    {
      //parentPathを区切り文字で終わるように変換
      string tmpParentPath = parentPath;

      // Ending the parent with a separator means C:\data cannot match inside C:\database\x, so
      // only whole folder names are removed.
      string parentPathWkAddFolder = tmpParentPath.EndsWith(Path.DirectorySeparatorChar.ToString())
                          ? tmpParentPath
                          : tmpParentPath + Path.DirectorySeparatorChar.ToString();

      string parentPathWk = parentPathWkAddFolder;

      //相対パス算出
      string relativeFolderPath = subFolderPath.Replace(parentPathWk, "");

      return relativeFolderPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? relativeFolderPath.TrimEnd(Path.DirectorySeparatorChar) : relativeFolderPath;
    }

    /// <summary>
    /// Computes the path from one folder to another with Uri.MakeRelativeUri. Both inputs must be
    /// non-empty because their last character is read directly. Example: from C:\work\a and dest
    /// C:\work\b\c yield ../b/c/, or ..\b\c\ when isReplaceChar is true.
    /// </summary>
    public static string GetRelativeDirectoryPath(string from, string dest, bool isReplaceChar = false)
    {
      // A trailing slash makes the URI treat the last segment as a folder; without it
      // MakeRelativeUri would work relative to the parent of from. A path already ending in a
      // backslash needs none, because CreateFileUri turns that backslash into a slash.
      string tmpFrom = (from + ((from[from.Length - 1] != '\\') ? "/" : ""));
      string tmpDest = (dest + ((dest[dest.Length - 1] != '\\') ? "/" : ""));
      Uri fromUri = CreateFileUri(tmpFrom);
      Uri destUri = CreateFileUri(tmpDest);
      string Relative = fromUri.MakeRelativeUri(destUri).ToString();
      if (isReplaceChar)
      {
        // URIに含まれるフォルダの区切り文字は"/"になり空白は"%20"になるため
        // こういうファイルを扱うには置換しなければならない
        Relative = Relative.Replace("%20", " ");
        // Only %20 is turned back into a space; any other percent-escape from the URI stays in the
        // result.
        Relative = Relative.Replace("/", "\\");
      }
      return Relative;
    }
    
    /// <summary>
    /// Returns true when the name is usable, that is non-empty and free of every character in
    /// InvalidCharsOfFile; null or empty gives false.
    /// </summary>
    public static bool CheckInvalidCharInFileName(string str)
    {
      if(str == null || str == "") return false;
      return str.IndexOfAny(InvalidCharsOfFile) < 0;
    }

    /// <summary>
    /// Deletes each invalid character wherever it occurs, e.g. a:b?.txt becomes ab.txt; null or
    /// empty input gives an empty string, not null.
    /// </summary>
    public static string RemoveInvalidChar(string str)
    {
      if(str == null || str == "") return "";

      foreach (char item in InvalidCharsOfFile)
      {
        str = str.Replace(item.ToString(), "");
      }

      return str;
    }

    /// <summary>
    /// Cleans the name, then drops characters from the end one at a time until its byte count in
    /// enc (UTF-8 when null) is at most maxByte.
    /// </summary>
    public static string RemoveInvalidCharAndCheckLength(string str, int maxByte = 39, Encoding enc = null)
    {
      if (enc == null) enc = Encoding.UTF8;

      str = RemoveInvalidChar(str);
      while (enc.GetByteCount(str) > maxByte)
      {
        str = str.Remove(str.Length - 1);

        // 削除した文字を比較するために文字数2バイト以上のリストを作成しておく
        char[] arr = str.ToCharArray();
        char c = arr[arr.GetUpperBound(0)];

        // Cutting the last char can split a surrogate pair and leave its high half at the end, so
        // that orphan is removed too. Example with maxByte 3: "ab" plus an emoji is 6 UTF-8 bytes;
        // the first cut leaves "ab" and a lone high surrogate, this step drops it, and "ab" (2
        // bytes) is returned.
        if (char.IsSurrogate(c) && !char.IsSurrogatePair(arr[arr.GetUpperBound(0) - 1], c))
        {
          str = str.Remove(str.Length - 1);
        }
      }

      return str;
    }

    public static string TrimForDirectoryName(string str)
    {
      if (str == null || str == "") return "";
      // Trims periods, ASCII spaces and the full-width ideographic space from both ends only;
      // inner ones stay, so " .name. " becomes "name".
      return str.Trim(new char[] { '.', ' ', '　' });
    }

    /// <summary>
    /// Turns directory separators into '/', escapes characters such as spaces (a space becomes %20)
    /// and wraps the result in a file URI with an empty host; GetRelativeDirectoryPath depends on
    /// this form.
    /// </summary>
    public static Uri CreateFileUri(string path)
    {
      var builder = new UriBuilder("file", "")
      {
        Path = Uri.EscapeUriString(path.Replace(Path.DirectorySeparatorChar, '/'))
      };

      return builder.Uri;
    }


    /// <summary>
    /// 全てのユーザーに対して変更のアクセス許可を付与する
    /// </summary>
    /// <param name="path"></param>
    public static void AddFilePermissionForModify(string path, out Exception exception, string accessorName = null)
    {
      // Nothing is thrown. exception stays null on success and otherwise holds whatever was
      // caught, so callers must check it.
      exception = null;

      try
      {
        if (accessorName == null)
        {
          // With no accessor given, the account name is resolved from the World SID, so it matches
          // the OS language.
          accessorName = GetEveryoneName();
        }

        var added = false;
        var accessControl = File.GetAccessControl(path);
        // Explicit and inherited rules are both read, with identities translated to account names
        // so they can be compared with accessorName as strings.
        foreach (FileSystemAccessRule rule in accessControl.GetAccessRules(true, true, typeof(NTAccount)))
        {
          // The listed mask equals FileSystemRights.Modify plus Synchronize, which is how an Allow
          // rule for Modify reads back; a rule with any other mask does not count as already
          // granted.
          if ((rule.IdentityReference as NTAccount).Value == accessorName && rule.FileSystemRights == (FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.Delete | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize))
          {
            // すでに同様の設定であれば追加しない
            added = true;
            break;
          }
        }

        if (!added)
        {
          // AddAccessRule only changes the descriptor in memory; nothing changes on disk until
          // SetAccessControl writes it back.
          var rule = new FileSystemAccessRule(new NTAccount(accessorName), FileSystemRights.Modify, AccessControlType.Allow);
          accessControl.AddAccessRule(rule);
          File.SetAccessControl(path, accessControl);
        }
      }
      catch (Exception e)
      {
        exception = e;
      }
    }

    // 「すべてのユーザー」の英語名を返す
    private static string GetEveryoneName()
    {
      // "S-1-1-0" = 「すべてのユーザー」のSID
      var everyoneId = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

      // 英語OSでは "Everyone"が返される
      return ((NTAccount)everyoneId.Translate(typeof(NTAccount))).Value;
    }


    /// <summary>
    /// テンポラリファイル名を取得する。
    /// </summary>
    /// <returns>テンポラリファイル名（パス付き）</returns>
    /// <remarks>
    /// Temp フォルダに格納した、テンポラリファイル名（ファイル名.tmp）を返却する
    /// </remarks>
    public static string GetTempFileName()
    {
      // Path.GetTempFileName creates an empty, uniquely named .tmp file in the system temp folder,
      // and the file is then moved, keeping its name, under the folder
      // FolderUtil.GetTemporaryFolder returns. Errors are swallowed, a file already created is
      // deleted, and the result stays empty when the failure comes before the target path is
      // built.
      FileInfo fi = null;
      string retStr = string.Empty;

      try
      {
        fi = new FileInfo(Path.GetTempFileName());
        retStr = Path.Combine(FolderUtil.GetTemporaryFolder(), fi.Name);

        fi.MoveTo(retStr);
      }
      catch
      {
        if (fi != null)
        {
          fi.Delete();
        }
      }

      return retStr;
    }

    /// <summary>
    /// Returns true only when the file exists and can be opened for both reading and writing while
    /// letting others read and write. A missing file, a denied open or a sharing conflict gives
    /// false. The stream exists only for the test and is closed at once.
    /// </summary>
    public static bool CheckFileAccess(string filePath)
    {
      bool ret = false;
      if (File.Exists(filePath))
      {
        FileStream fs = null;
        try
        {
          fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
          ret = true;
        }
        catch
        {
          return false;
        }
        finally
        {
          if (fs != null)
          {
            fs.Close();
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// ファイルの削除
    /// </summary>
    /// <param name="path">削除対象ファイルのパス</param>
    /// <param name="retry">失敗時のリトライ回数</param>
    /// <param name="throwException">指定した回数分リトライを行ってもファイルの削除に失敗した場合に例外をスローするか</param>
    public static void DeleteFile(string path, int retry = 3, bool throwException = true)
    {
      // Null, empty and missing paths return quietly without an attempt.
      if (string.IsNullOrEmpty(path)) return;
      if (!File.Exists(path)) return;

      Exception savedExp = null;
      // Makes up to retry attempts with a 10 ms pause after each failure; a retry of zero or less
      // tries nothing and throws nothing. Example: retry 3 on a file that stays locked makes three
      // attempts, then throws the last exception if throwException is true.
      for(int idx = 0; idx < retry; idx++)
      {
        try
        {
          File.Delete(path);
          // Clearing the saved error matters when an earlier attempt failed but this one
          // succeeded.
          savedExp = null;
          break;
        }
        catch(Exception exp)
        {
          savedExp = exp;
        }

        Thread.Sleep(10);// 影響なさそうな値で決め打ち
      }

      if (throwException && savedExp != null)
      {
        throw savedExp;
      }
    }
  }

}
