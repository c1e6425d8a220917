/*
 * Defines the containers for autofocus peak results and recorded waveform patterns. AFPeaks holds
 * a surface detection outcome. PeakPattern adds a position-ordered peak list whose index, relative
 * position and intensity ratio are recomputed on every AddRange. AFWavePeakPattern adds source
 * metadata, a lookup that filters a table of recorded patterns by lens, sample and pattern, and a
 * generator that turns intensity and position arrays into C# source constructing such a pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.FrameWorkService;
using System.IO;

namespace Welbetor.LS.ICM.Model.Models
{
    public class AFPeaks
    {

        #region Constructor

        /// <summary>
        /// Only this constructor sets IsBottomDetectAndPlusOffset to true; the parameterless one
        /// leaves it false, which changes whether the AF-corrected cover glass thickness is used.
        /// </summary>
        public AFPeaks(PeakInfo mainPeak)
        {
            MainResult = mainPeak;
            IsBottomDetectAndPlusOffset = true;
        }

        public AFPeaks()
        {
        }

        #endregion

        public int PeakNum { get; set; }

        public bool IsBottomDetectAndPlusOffset { get; set; }

        public EPattern Pattern { get; set; }
        public PeakInfo MainResult { get; set; }

        /// <summary>どの面を検出したか</summary>
        public ESurface ResultSurface { get; set; }

        /// <summary>どの面を探索しようとしたか</summary>
        public ESurface TergetSurface { get; set; }

        public EPeakDetectionMode PeakDetectionMode { get; set; }

        public PeakInfo CoverLower { get; set; }
        public PeakInfo CoverUpper { get; set; }

        public EAFFailStatus AFFailStatus { get; set; }

        #region OverrideMethod

        public override string ToString()
        {
            return base.ToString();
        }
        #endregion

    }



    public class PeakPattern : AFPeaks
    {
        private List<PeakInfo> peaks = new List<PeakInfo>();

        #region コンストラクタ

        public PeakPattern()
        {
        }

        public PeakPattern(PeakInfo mainPeak)
            : base(mainPeak)
        {
            MainResult = mainPeak;
        }

        public PeakPattern(IEnumerable<PeakInfo> peaks)
            : this()
        {
            AddRange(peaks);
        }

        /// <summary>
        /// Both collection constructors chain to the parameterless one, so MainResult stays unset
        /// and IsBottomDetectAndPlusOffset stays false.
        /// </summary>
        public PeakPattern(params PeakInfo[] peaksA)
            : this()
        {
            AddRange(peaksA);
        }

        #endregion


        public List<PeakInfo> PeakInfos
        {
            get { return this.peaks; }
        }

        public PeakInfo ImmersionMiss { get; set; }

        public PeakInfo MediumAir { get; set; }

        public string LensName { get; set; }

        public ESampleKindAs SampleKind { get; set; }


        /// <summary>
        /// Ix values are unique after AddRange, so SingleOrDefault finds at most one peak.
        /// </summary>
        public PeakInfo GetPeakByPosIx(int posIx)
        {
            return PeakInfos.SingleOrDefault(pk => pk.Ix == posIx);
        }


        /// <summary>
        /// Each call re-sorts the whole list by position, renumbers Ix from 1, and recomputes
        /// PosRel from the lowest position and IR against the strongest intensity, overwriting
        /// values from earlier calls. The combined list must not be empty, because First and Max
        /// throw on an empty sequence.
        /// </summary>
        public void AddRange(IEnumerable<PeakInfo> peaksA)
        {
            this.peaks.AddRange(peaksA);
            peaks.Sort((x, y) => x.P - y.P);

            int posFirst = peaks.First().P;
            int posIxInc = 1;
            foreach (PeakInfo peak in peaks)
            {
                peak.Ix = posIxInc++;
                peak.PosRel = peak.P - posFirst;
            }

            // Example: intensities 8000 and 2000 give IR values of 1.0 and 0.25.
            int Imax = peaks.Max(pi => pi.I);
            foreach (PeakInfo peak in peaks)
            {
                peak.IR = (float)peak.I / (float)Imax;
            }

            SetUpperAndLower();
        }


        /// <summary>
        /// Assigns the cover peaks from each peak's Surface tag. When several peaks share a tag,
        /// the last in position order wins, and untagged peaks leave the properties unchanged.
        /// </summary>
        private void SetUpperAndLower()
        {
            foreach (var pk in this.peaks)
            {
                switch (pk.Surface)
                {
                    case ESurface.GlassLower:
                        CoverLower = pk;
                        break;
                    case ESurface.GlassUpper:
                        CoverUpper = pk;
                        break;
                    default:
                        break;
                }
            }
        }

    }


    public class AFWavePeakPattern : PeakPattern
    {
        #region コンストラクタ

        public AFWavePeakPattern()
        {
        }

        public AFWavePeakPattern(params PeakInfo[] peaks)
            : base(peaks)
        {

        }

        #endregion

        #region プロパティ

        public string WaveCSV { get; set; }

        public string SampleName { get; set; }

        public PeakInfo AF_GETRESULT_0 { get; set; }
        #endregion

        /// <summary>
        /// Peak number 0 refers to AF_GETRESULT_0, which is not in PeakInfos; other numbers are
        /// matched against N, and a missing number gives null.
        /// </summary>
        public PeakInfo GetPeakInfo(int peakNum)
        {
            if (peakNum == 0)
            {
                // AF_GETRESULT_0 
                return this.AF_GETRESULT_0;
            }
            else
            {
                return PeakInfos.SingleOrDefault(pi => pi.N == peakNum);
            }
        }



        #region 検索

        /// <summary>
        /// Narrows the table in three stages: lens name, sample container type name, then pattern.
        /// A stage that matches nothing falls back to the previous stage's set, so the result is
        /// empty only when the table is. A null sample or EPattern.Undefined leaves that stage
        /// unfiltered, and the filters rerun on each enumeration.
        /// </summary>
        public static IEnumerable<AFWavePeakPattern> GetAFWavePeakPatterns(IEnumerable<AFWavePeakPattern> table, ObjectiveLens lens, SampleContainer sample, EPattern pattern)
        {
            //レンズ：
            //見つからなければすべて
            IEnumerable<AFWavePeakPattern> lensResult
                = table.Where(pkinf => pkinf.LensName == lens.ProductInformation.Name);
            if (lensResult.Count() < 1)
            {
                lensResult = table;
            }

            //試料：
            IEnumerable<AFWavePeakPattern> sampleResult
                = lensResult.Where(pkinf => sample != null && pkinf.SampleName == sample.ContainerTypeName);
            if (sampleResult.Count() < 1)
            {
                sampleResult = lensResult;
            }

            //検出状態：
            IEnumerable<AFWavePeakPattern> resultPtn = sampleResult.Where(pkinf => pattern == EPattern.Undefined || pkinf.Pattern == pattern);
            if (resultPtn.Count() < 1)
            {
                resultPtn = sampleResult;
            }

            return resultPtn;
        }

        /// <summary>
        /// ファイル名から検出状態を取得します。
        /// </summary>
        /// <param name="fileName">Csvファイル名</param>
        /// <returns>検出状態列挙型</returns>
        public static EPattern GetPatternFromFileName(string fileName)
        {
            // Keyword groups are checked in list order and the first contained keyword wins, so a
            // name holding both "水少" and "正常" maps to MediumShortage. With no match the result is
            // Fine.
            var pairs = new List<Tuple<string[], EPattern>>();
            pairs.Add(new Tuple<string[], EPattern>(new[] { "培地無", "水無", "MediumNone" }, EPattern.MediumNone));
            pairs.Add(new Tuple<string[], EPattern>(new[] { "培地少", "水少", "MediumShortage" }, EPattern.MediumShortage));
            pairs.Add(new Tuple<string[], EPattern>(new[] { "OIL無", "オイル無", "Oil無", "ImmersionNone" }, EPattern.ImmersionNone));
            pairs.Add(new Tuple<string[], EPattern>(new[] { "OIL切", "Oil切", "ImmersionShort" }, EPattern.ImmersionShort));
            pairs.Add(new Tuple<string[], EPattern>(new[] { "波形割", "割", "Divide" }, EPattern.Divide));
            pairs.Add(new Tuple<string[], EPattern>(new[] { "ノイジ", "Nois" }, EPattern.Noisy));
            pairs.Add(new Tuple<string[], EPattern>(new[] { "S/N", "SN低", "失敗", "LowSN" }, EPattern.LowSN));
            pairs.Add(new Tuple<string[], EPattern>(new[] { "正常", "成功" }, EPattern.Fine));

            foreach (var pair in pairs)
            {
                foreach (var word in pair.Item1)
                {
                    if (fileName.Contains(word))
                    {
                        return pair.Item2;
                    }
                }
            }

            // 状態なし
            return EPattern.Fine;
        }
        #endregion

        #region 再構築

        public static string MakeConstructString(string csvFilename, int Z0, int[] I, int[] Z, string lensName, string sampleName)
        {
            var filename = Path.GetFileNameWithoutExtension(csvFilename);

            var IZs = (from pki in Enumerable.Range(0, Z.Length).ToList()
                       select new
                       {
                           PkNum = pki + 1,
                           I = I[pki],
                           Z = Z[pki]
                       } into iz
                       where
                       iz.Z > 0 && iz.I > 0
                       orderby iz.Z
                       select iz);

            // PosRel is measured from the smallest positive position, and IR from the largest
            // intensity in I, including dropped entries. Z needs at least one positive value or
            // Min throws.
            int ZleftMin = Z.Where(z => z > 0).Min();
            int Imax = I.Max();

            StringBuilder sb = new StringBuilder();
            var peakIx = 1;

            sb.AppendLine("new AFWavePeakPattern(");
            foreach (var izpk in IZs)
            {
                float irval = (float)izpk.I / (float)Imax;
                int posRel = izpk.Z - ZleftMin;


                PeakInfo info = new PeakInfo()
                {
                    N = izpk.PkNum,
                    P = izpk.Z,
                    I = izpk.I,
                    Ix = peakIx,
                    IR = irval,
                    PosRel = posRel
                };

                sb.AppendLine("    " + info.ToConstructString());

                peakIx++;
            }

            // Removes the comma and line break written after the last peak so the argument list
            // can be closed.
            var lastOf = Environment.NewLine.Length + 1;
            sb.Remove(sb.Length - lastOf, lastOf);
            sb.AppendLine(")");

            // The pattern is searched in the full path passed in, while WaveCSV gets only the file
            // name without its extension.
            var pattern = GetPatternFromFileName(csvFilename);

            // AF_GETRESULT_0 records Z0 as its position with intensity 0.
            sb.Append("  { WaveCSV = \"" + filename + "\", LensName = \"" + lensName + "\", SampleName = \"" + sampleName + "\", Pattern = EPattern." + pattern.ToString()
             + ", AF_GETRESULT_0 = new PeakInfo(" + Z0.ToString() + ", 0) },");

            return sb.ToString();
        }

        #endregion
    }

}
