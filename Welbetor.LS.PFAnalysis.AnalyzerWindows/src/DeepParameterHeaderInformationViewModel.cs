/*
 * Builds a read-only display model from a trained model's header. The constructor copies the
 * HeaderInformation values into properties and turns each input channel description into a
 * numbered InputChannelViewModel. It then builds one ImageViewCollection per output channel, and
 * each collection wraps that channel's sample bitmaps in square ImageView items. Changing
 * SampleImageWidth later resizes all of those items in place. The nested classes hold values and
 * raise change notices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Graphics;
using Welbetor.LS.PFAnalysis.CommonImage;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Welbetor.LS.PFAnalysis.Model;
using static Welbetor.LS.PFAnalysis.Model.DeepParameterBinary;
using static Welbetor.LS.PFAnalysis.DeepLearningTool.TrainWindowViewModel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Read-only view of a trained model's header: structure, channels, loss, epoch, image counts
    /// and per-label sample images.
    /// </summary>
    public class DeepParameterHeaderInformationViewModel :ViewModelBase
    {

        /// <summary>
        /// The StructureName, InputChannel and OutputChannel setters raise no change notice. They
        /// are assigned once in the constructor, so a later assignment would not update the
        /// bindings.
        /// </summary>
        private string structureName;
        public string StructureName
        {
            get { return structureName; }
            set { structureName = value; }
        }

        private int inputChannel;
        public int InputChannel
        {
            get { return inputChannel; }
            set { inputChannel = value; }
        }

        private int outputChannel;
        public int OutputChannel
        {
            get { return outputChannel; }
            set { outputChannel = value; }
        }

        private float loss;
        public float Loss
        {
            get { return loss; }
            set { loss = value; RaisePropertyChanged("Loss"); }
        }

        /// <summary>
        /// Epock is copied unchanged from the header's Epock value, with no conversion or check.
        /// </summary>
        private int epock;
        public int Epock
        {
            get { return epock; }
            set { epock = value; RaisePropertyChanged("Epock"); }
        }

        /// <summary>
        /// The field imageNumber backs LearningImageNumber. Its name differs from the property's,
        /// but no other member reads it.
        /// </summary>
        private int imageNumber;
        public int LearningImageNumber
        {
            get { return imageNumber; }
            set { imageNumber = value; RaisePropertyChanged("LearningImageNumber"); }
        }

        private int dividedLearningImageNumber;
        public int DividedLearningImageNumber
        {
            get { return dividedLearningImageNumber; }
            set { dividedLearningImageNumber = value;RaisePropertyChanged("DividedLearningImageNumber"); }
        }

        /// <summary>
        /// The timestamp text is passed through exactly as the header holds it. No parsing or
        /// formatting happens here.
        /// </summary>
        private string timeStampString;
        public string TimeStampString
        {
            get { return timeStampString; }
            set { timeStampString = value; RaisePropertyChanged("TimeStampString"); }
        }

        /// <summary>
        /// The constructor never sets DeepParameterStamp, so it stays null unless a caller assigns
        /// it afterward.
        /// </summary>
        private DeepParameterStamp deepParameterStamp;
        public DeepParameterStamp DeepParameterStamp
        {
            get { return deepParameterStamp; }
            set { deepParameterStamp = value; RaisePropertyChanged("DeepParameterStamp"); }
        }

        private List<InputChannelViewModel> inputChannelViewModels = new List<InputChannelViewModel>();
        public List<InputChannelViewModel> InputChannelViewModels
        {
            get { return inputChannelViewModels; }
            // The change notice is raised under the name "InputChannelDescriptions", not this
            // property's name, so bindings to InputChannelViewModels are not told when it is
            // replaced.
            set { inputChannelViewModels = value; RaisePropertyChanged("InputChannelDescriptions"); }
        }

        /// <summary>
        /// The constructor assigns the header's own list reference, not a copy. Changes made
        /// through either one are seen by both.
        /// </summary>
        private List<string> outputChannelDescriptions = new List<string>();
        public List<string> OutputChannelDescriptions
        {
            get { return outputChannelDescriptions; }
            set { outputChannelDescriptions = value; RaisePropertyChanged("OutputChannelDescriptions"); }
        }

        private ObservableCollection<ImageViewCollection> imageViewCollections = new ObservableCollection<ImageViewCollection>();
        public ObservableCollection<ImageViewCollection> ImageViewCollections
        {
            get { return imageViewCollections; }
            // The constructor fills this collection in place; replacing it raises no change notice
            // and leaves the old ImageView sizes in use.
            set { imageViewCollections = value; }
        }

        private double sampleImageWidth = 75;
        public double SampleImageWidth
        {
            get { return sampleImageWidth; }
            // Setting the width resizes every sample image that already exists to a square of this
            // side, e.g. 120 makes each one 120 x 120.
            set
            {
                sampleImageWidth = value;

                this.RaisePropertyChanged("SampleImageWidth");

                foreach (var imageViewCollection in ImageViewCollections)
                {
                    foreach (var imageView in imageViewCollection.ImageViews)
                    {
                        imageView.Width = SampleImageWidth;
                        imageView.Height = SampleImageWidth;
                    }
                }
            }
        }

        /// <summary>
        /// SampleVisibility raises no change notice. It is fixed at construction from the
        /// constructor argument.
        /// </summary>
        private Visibility sampleVisibility;
        public Visibility SampleVisibility
        {
            get { return sampleVisibility; }
            set { sampleVisibility = value; }
        }


        /// <summary>
        /// The constructor reads Count on info.InputChannelDescriptions,
        /// info.OutputChannelDescriptions and info.Imgs, so all three must be non-null.
        /// SampleImageWidth still holds its default of 75 when the sample images are built.
        /// </summary>
        public DeepParameterHeaderInformationViewModel(HeaderInformation info, Visibility sampleVisibility)
        {

            StructureName = DeepLearningTool.TrainWindowViewModel.structureDic[info.StructureType];
            // Segmentation is found by comparing display names with the CGAN caption, so two
            // structures sharing that caption would both count as segmentation.
            bool isSegmentation = StructureName == DeepLearningTool.TrainWindowViewModel.structureDic[DeepLearningStructureType.CGAN];
            // InputChannel comes from InputChannelCount, but the per-channel list is built from
            // InputChannelDescriptions. The two counts are never checked against each other, so
            // they can disagree.
            InputChannel = info.InputChannelCount;
            OutputChannel = info.OutputChannel;
            Loss = info.Loss;
            Epock = info.Epock;
            LearningImageNumber = info.LearningImageNumber;
            DividedLearningImageNumber = info.DividedLearningImageNumber;
            TimeStampString = info.TimeStampString;
            OutputChannelDescriptions = info.OutputChannelDescriptions;
            SampleVisibility = sampleVisibility;

            // The list is filled completely in a local variable and then assigned once, so only
            // one change notice is raised for it.
            List<InputChannelViewModel> inputChannelViewModels = new List<InputChannelViewModel>();
            for (int c = 0; c < info.InputChannelDescriptions.Count; c++)
            {
                InputChannelViewModel inputChannelViewModel = new InputChannelViewModel();
                inputChannelViewModels.Add(inputChannelViewModel);

                // Channel numbers shown to the user start at 1, while the list index starts at 0.
                inputChannelViewModel.Number = c + 1;
                inputChannelViewModel.Caption = info.InputChannelDescriptions[c];
            }

            InputChannelViewModels = inputChannelViewModels;

            // One collection is built per output channel, with zero-based labels. For example,
            // OutputChannel 3 gives labels 0, 1 and 2, and an OutputChannel of zero or less gives
            // no collections at all.
            for (int label = 0; label < info.OutputChannel; label++)
            {
                string caption = "";
                // Descriptions are used only when their count matches OutputChannel exactly;
                // otherwise every label gets "Unknown" plus its number, e.g. "Unknown1",
                // "Unknown2".
                if (info.OutputChannelDescriptions.Count == info.OutputChannel)
                {
                    caption = info.OutputChannelDescriptions[label];
                }
                else
                {
                    caption = "Unknown" + (label + 1).ToString();
                }

                List<BitmapSource> lstBitmapSouce = null;
                // Sample images are attached only when there is one list per output channel;
                // otherwise each label gets a null list and shows no images.
                if (info.Imgs.Count == info.OutputChannel)
                {
                    lstBitmapSouce = info.Imgs[label];
                }

                // The width passed in is the current SampleImageWidth, 75 by default, and is used
                // for both width and height.
                ImageViewCollection imageViewCollection = new ImageViewCollection(label, caption, lstBitmapSouce, this.SampleImageWidth, isSegmentation);

                // Collections are appended in label order to a collection that starts empty, so
                // each collection's index equals its Label.
                this.ImageViewCollections.Add(imageViewCollection);
            }



        }

        /// <summary>
        /// Groups the data for one output channel: its zero-based label, its display caption, its
        /// sample image views and the segmentation flag shared by every channel.
        /// </summary>
        public class ImageViewCollection : ViewModelBase
        {

            private int label;
            public int Label
            {
                get { return label; }
                set { label = value; RaisePropertyChanged("Label"); }
            }

            private string caption;
            public string Caption
            {
                get { return caption; }
                set { caption = value; RaisePropertyChanged("Caption"); }
            }

            private List<ImageView> imageViews;
            public List<ImageView> ImageViews
            {
                get { return imageViews; }
                set { imageViews = value; RaisePropertyChanged("ImageViews"); }
            }

            private bool isSegmentation;
            public bool IsSegmentation
            {
                get { return isSegmentation; }
                set { isSegmentation = value; RaisePropertyChanged("IsSegmentation"); }
            }



            /// <summary>
            /// The bitmaps are wrapped in their list order. Every view gets the same width for both
            /// sides, so all the samples in a channel have the same size.
            /// </summary>
            public ImageViewCollection(int label, string caption, List<BitmapSource> bmps, double width, bool isSegmentation)
            {

                this.Label = label;
                this.Caption = caption;
                List<ImageView> imageViews = new List<ImageView>();
                // A null bitmap list gives an empty ImageViews list, never null, so views can
                // enumerate it safely.
                if (bmps != null)
                {
                    foreach (BitmapSource bmp in bmps)
                    {
                        // Each bitmap, including a null entry, becomes its own ImageView. Width is
                        // passed as both width and height, which makes every view square.
                        imageViews.Add(new ImageView(width, width, bmp));
                    }
                }
                this.ImageViews = imageViews;
                this.IsSegmentation = isSegmentation;
            }
        }


        /// <summary>
        /// Holds one sample bitmap and its display size. Width and Height raise change notices, so
        /// when SampleImageWidth loops over existing views and resizes them, the views pick up the
        /// new size.
        /// </summary>
        public class ImageView : ViewModelBase
        {
            private double width;
            public double Width
            {
                get
                {
                    return width;
                }
                set
                {
                    width = value;
                    RaisePropertyChanged("Width");
                }
            }
            private double height;
            public double Height
            {
                get
                {
                    return height;
                }
                set
                {
                    height = value;
                    RaisePropertyChanged("Height");
                }
            }

            private BitmapSource bitmapSource;
            public BitmapSource BitmapSource
            {
                get
                {
                    return bitmapSource;
                }
                set
                {
                    bitmapSource = value;
                    RaisePropertyChanged("BitmapSource");
                }
            }

            /// <summary>
            /// Width and height are independent parameters here. The one call in this class passes
            /// the same value for both.
            /// </summary>
            public ImageView(double width, double height, BitmapSource bmp)
            {
                this.Width = width;
                this.Height = height;
                this.BitmapSource = bmp;
            }
        }

        /// <summary>
        /// Pairs a channel number with that channel's description text. The constructor numbers
        /// channels from 1, in the same order as InputChannelDescriptions.
        /// </summary>
        public class InputChannelViewModel : ViewModelBase
        {
            private int number;
            public int Number
            {
                get { return number; }
                set
                {
                    number = value;
                    RaisePropertyChanged("Number");
                }
            }

            private string caption;
            public string Caption
            {
                get { return caption; }
                set
                {
                    caption = value;
                    RaisePropertyChanged("Caption");
                }
            }


        }

    }
}
