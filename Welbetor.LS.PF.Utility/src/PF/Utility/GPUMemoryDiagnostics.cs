/*
 * Runs nvidia-smi with "-q -x", parses the XML it prints, and maps each gpu element, in document
 * order, to a whole number derived from its fb_memory_usage/free text. Any exception anywhere in
 * the run, parse or loop returns null instead of a partial dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Xml;

namespace Welbetor.LS.PF.Utility
{
    //ref https://developer.nvidia.com/system-management-interface
    public class GPUMemoryDiagnostics
    {
        /// <summary>
        /// Floor applied to every computed figure.
        /// </summary>
        private static readonly int minimumGPUMemoryRequrements = 4;

        /// <summary>
        /// nvidia-smi.exeを実行して取得した、各GPUの搭載メモリから(利用可能なGPUメモリ)を取得する。
        /// <param name="exePath">nvidiaSMIのexePath</param>
        /// <returns>CUDA ID , GPU メモリのDictionary</returns>
        /// </summary>
        public static Dictionary<int, int> GetGPUMemoryAvailable(string exePath)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();

            try
            {
                string arg = @"-q -x";

                // The path is quoted so a path containing spaces stays one program name. Output is
                // redirected so it can be read below.
                Process p = new Process { StartInfo = new ProcessStartInfo($"\"{exePath}\"", arg)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                } };

                p.Start();
                // ReadToEnd blocks until nvidia-smi closes its output, so the whole XML document
                // is in hand before parsing.
                string buf = p.StandardOutput.ReadToEnd();

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(buf);

                XmlNodeList xnl = xd.SelectNodes("nvidia_smi_log/gpu");

                // Removes every non-digit character, so the unit suffix is dropped before parsing.
                Regex regPick = new Regex(@"[^0-9]");

                // Keys are positions starting at 0, so the first gpu element is 0 and the second
                // is 1.
                int cnt = 0;
                foreach (XmlNode xn in xnl)
                {
                    string id = xn.Attributes["id"].InnerText; //busId
                    string freeMemory = xn.SelectSingleNode("fb_memory_usage/free").InnerText;

                    freeMemory = regPick.Replace(freeMemory, "");
                    // "10240 MiB" becomes "10240". If no digits remain, int.Parse throws and the
                    // catch returns null.
                    int memory = int.Parse(freeMemory);
                    // Divides by 1000, adds 1 and raises the result to at least 4. A value of
                    // 10240 gives 11, and 512 gives 1, which is then raised to 4.
                    memory = memory / 1000;
                    memory = memory + 1; //切り上げ
                    if (memory < GPUMemoryDiagnostics.minimumGPUMemoryRequrements)
                        memory = GPUMemoryDiagnostics.minimumGPUMemoryRequrements;

                    result.Add(cnt, memory);
                    cnt++;
                }
                p.Dispose();
            }
            catch
            {
                //挙動が不定になるかも
                result = null;
            }
            // Null signals failure. An empty dictionary means the report held no gpu elements.
            return result;
        }
    }
}
