/*
 * Builds a plain-text index file that describes how saved images are laid out by stage, time, Z
 * and wavelength. Callers set Path, Image and ZDinstance, call CreateStageLabels once and
 * AddWaveengthLabels once per wavelength to build the private suffixes, and then call Write. Write
 * emits the lines in a fixed order. Clone yields a copy whose DimensionInfo list can be edited
 * without touching the original.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Welbetor.LS.ICM.Model.Models
{
    public class MetamorphIndex : ICloneable
    {
        public string Path { get; set; }
        public string Version { get; set; }
        public string Image { get; set; }
        public string Format { get; set; }
        public List<string> DimensionInfo { get; set; }

        // metaphormフォーマット固有のステージラベル
        // StageLabels "1" "2" "3" "4"
        private string StageLabelsSufix { get; set; }

        private string WaveLengthSufix { get; set; }
        public string ZDinstance { get; set; }

        public MetamorphIndex()
        {
            this.Version = "3";
            this.Format = "Complex"; //Single or Complex or Plate
            this.DimensionInfo = new List<string>();
            this.DimensionInfo.Add("Stage -1 Image 3 6 -1"); //タグ名,タイムポイント数,ImageTag(変更する必要がない),その次にFotprintNum, 最後に無効状態の値-1を記載
            this.DimensionInfo.Add("Time -1 Image 7 11 -1");
            this.DimensionInfo.Add("Z -1 Image 12 14 -1");
            this.DimensionInfo.Add("Wavelength -1 Image 15 16 -1");
        }

        public void CreateStageLabels(int fieldIndexMin, int fieldIndexMax)
        {
            // The second argument of Enumerable.Range is a count, not an end value. Min 3 and max
            // 2 give labels "3" "4". A negative count throws ArgumentOutOfRangeException.
            var StageArray = Enumerable.Range(fieldIndexMin, fieldIndexMax); //FieldIndexの開始値と個数

            StringBuilder stageLabels = new StringBuilder();
            foreach (int items in StageArray)
            {
                stageLabels.Append(" \"" + items.ToString() + "\"");
            }

            this.StageLabelsSufix = stageLabels.ToString();
        }

        public void AddWaveengthLabels(int waveLength_nm, string ExcitationName, string EmissionFluorescentProbe)
        {
            // インデックスファイルのwavelengthの表記を作成する
            string suffix = " 8" + " " + waveLength_nm.ToString() + " " + "\"" + ExcitationName + "(" + EmissionFluorescentProbe + ")\"";

            // Appends rather than replaces, so each call adds one entry. For example, 488, "A",
            // "B" adds ` 8 488 "A(B)"`. The suffix starts null, and concatenating null with a
            // string gives just the string.
            this.WaveLengthSufix += suffix;
        }

        public void Write()
        {
            // Overwrites any existing file at Path. With ASCII encoding, characters outside ASCII
            // in names or labels are written as '?'.
            using (StreamWriter sw = new StreamWriter(this.Path, false, Encoding.ASCII))
            {
                sw.WriteLine("Version " + this.Version);
                sw.WriteLine("Image " + this.Image);
                sw.WriteLine("Format " + this.Format);
                foreach (string info in this.DimensionInfo)
                {
                    sw.WriteLine("DimensionInfo " + info);
                }
                // If CreateStageLabels or AddWaveengthLabels was never called, the suffix is null
                // and the line is just the keyword.
                sw.WriteLine("StageLabels" + this.StageLabelsSufix);
                sw.WriteLine("Wavelength" + this.WaveLengthSufix);
                sw.WriteLine("ZDistance " + this.ZDinstance);

                sw.Close();
            }
        }

        public Object Clone()
        {
            MetamorphIndex index = new MetamorphIndex();

            // MemberwiseClone shares the immutable strings, but the DimensionInfo reference would
            // be shared too, so it is replaced next with a new list.
            index = (MetamorphIndex)this.MemberwiseClone();

            index.DimensionInfo = new List<string>();
            foreach(string info in this.DimensionInfo)
            {
                index.DimensionInfo.Add((string)info.Clone());
            }

            return (Object)index;
        }
    }
}
