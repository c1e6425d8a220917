/*
 * Holds one bar of a bar chart, one well: its raw feature lists in Data plus the Values and Errors
 * built from them. Read-only properties add these up: HasData counts items across all lists, and
 * the sign-split properties sum positive and negative values apart. The two clone methods differ
 * in content. CloneMemberwise keeps the shape but zeroes the numbers and empties the data lists.
 * Clone copies the numbers and shares the inner data lists.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class BarFeature : ViewModelBase, ICloneable
    {
        int wellID;

        public int WellID
        {
            get { return wellID; }
            set { wellID = value; }
        }

        ObservableCollection<List<IFeatureData>> data = new ObservableCollection<List<IFeatureData>>();
        List<double> values = new List<double>();
        List<double> errors = new List<double>();
        string xCaptionName;
        string categoryName;
        int yDecimalPlace;

        public bool HasData
        {
            get
            {
                // Adds up the counts of all inner lists, so a Data holding only empty lists counts
                // as having no data.
                return Data.Sum(item => item.Count) > 0;
            }
        }
        public bool HasPlusData
        {
            get
            {
                // Zero counts as neither plus nor minus, so a list of zeros gives false here and
                // in HasMinusData.
                return Values.Any(i => i > 0);
            }
        }
        public bool HasMinusData
        {
            get
            {
                return Values.Any(i => i < 0);
            }
        }
        public double PlusCount
        {
            get
            {
                // Sums only the positive values; for Values [2, -1, 3] this is 5.
                return Values.Sum(i => i > 0 ? i : 0);
            }
        }

        public double MinusCount
        {
            get
            {
                // Sums only the negative values, so the result is zero or below; for [2, -1, 3] it
                // is -1.
                return Values.Sum(i => i < 0 ? i : 0);
            }
        }
        public string XCaptionName
        {
            get
            {
                return xCaptionName;
            }

            set
            {
                xCaptionName = value;
            }
        }

        public string CategoryName
        {
            get
            {
                return categoryName;
            }

            set
            {
                categoryName = value;
            }
        }

        public int YDecimalPlace
        {
            get
            {
                return yDecimalPlace;
            }

            set
            {
                yDecimalPlace = value;
                // This is the only property here that raises a change notification.
                RaisePropertyChanged("YDecimalPlace");
            }
        }



        public ObservableCollection<List<IFeatureData>> Data
        {
            get
            {
                return data;
            }

            set
            {
                data = value;
            }
        }

        public List<double> Values
        {
            get
            {
                return values;
            }

            set
            {
                values = value;
            }
        }
        public List<double> Errors
        {
            get { return errors; }
            set { errors = value; }
        }
        public override string ToString()
        {
            // The text puts XCaptionName right after the label and then the positive sum.
            return "WellName" + XCaptionName + ",PlusCount=" + this.PlusCount;
        }

        /// <summary>
        /// Gives a copy with the same shape: Values and Errors keep their lengths but hold zeros,
        /// and Data has one new empty list for each original list. For Values [4, -2] the copy
        /// holds [0, 0].
        /// </summary>
        public object CloneMemberwise()
        {
            // Fields not reset below, such as WellID and the captions, are copied as they are.
            BarFeature clone = MemberwiseClone() as BarFeature;

            clone.Values = new List<double>();
            foreach (double i in Values)
            {
                clone.Values.Add(0);
            }
            clone.Errors = new List<double>();
            foreach (double i in Errors)
            {
                clone.Errors.Add(0);
            }
            clone.Data = new ObservableCollection<List<IFeatureData>>();
            foreach (List<IFeatureData> item in Data)
            {
                clone.Data.Add(new List<IFeatureData>());
            }
            

            return clone;
        }

        /// <summary>
        /// Values and Errors are copied into new lists, so changing the clone's numbers leaves the
        /// original as it was.
        /// </summary>
        public object Clone()
        {
            BarFeature clone = MemberwiseClone() as BarFeature;
            clone.Values = new List<double>();
            foreach (double i in values)
            {
                clone.Values.Add(i);
            }
            clone.Errors = new List<double>();
            foreach (double i in Errors)
            {
                clone.Errors.Add(i);
            }
            clone.Data = new ObservableCollection<List<IFeatureData>>();
            foreach (List<IFeatureData> item in Data)
            {
                // The inner lists are added as the same objects, so adding or removing a feature
                // in either copy's list shows in both.
                clone.Data.Add(item);
            }
            return clone;
        }
    }
}
