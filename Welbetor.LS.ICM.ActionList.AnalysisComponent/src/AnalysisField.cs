using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
namespace Welbetor.LS.ICM.ActionList.AnalysisComponent
{
    /// <summary>
    /// Gathers one field's images per enabled channel and passes them to ImageAnalyzer, forwarding
    /// its progress, completion and exception events to the public hooks for that one call.
    /// </summary>
    public class AnalysisField
    {
        /// <summary>
        /// 캔슬토큰.
        /// </summary>
        public System.Threading.CancellationToken CancelToken;
        /// <summary>
        /// 이미지 분석기.
        /// </summary>
        public ImageAnalyzer ImageAnalyzer { get; set; }
        /// <summary>
        /// 이미지 데이터베이스.
        /// </summary>
        public ImageDatabase ImageDatabase { get; set; }
        /// <summary>
        /// 측정 프로토콜.
        /// </summary>
        public Models.ModelData.Schema.MeasurementProtocol MeasurementProtocol => ImageAnalyzer.MeasurementProtocol;
        /// <summary>
        /// 분석 미리보기 데이터.
        /// </summary>
        public Models.ModelData.Primitive.IAnalysisPreviewData IAnalysisPreviewData { get; set; }
        /// <summary>
        /// 진행 이벤트
        /// </summary>
        public Action<object, string, string, int> ProgressChanged = new Action<object, string, string, int>((obj, method, message, progress) => { });
        /// <summary>
        /// 이미지 업데이트 이벤트.
        /// </summary>
        public Action<object, Models.ModelData.Data.OneFieldCompleted> UpdateImage = new Action<object, Models.ModelData.Data.OneFieldCompleted>((obj, info) => { });
        /// <summary>
        /// 예외 이벤트.
        /// </summary>
        public Action<object, string, string, Exception> ExceptionAction = new Action<object, string, string, Exception>((obj, method, message, exception) => { });
        /// <summary>
        /// 이미지 스택 변환 함수.
        /// </summary>
        public Func<ImageDatabase, ImageCursor, int[], SourceImageInfo, Channel, ImageStack<YCVImage>> ConvertDelig = new Func<ImageDatabase, ImageCursor, int[], SourceImageInfo, Channel, ImageStack<YCVImage>>((a, b, c, d, e) => { return null; });

        /// <summary>
        /// 지정 필드 분석.
        /// </summary>
        /// <param name="t">시간 인덱스.</param>
        /// <param name="wIndex">웰 Zero 베이스 인덱스.</param>
        /// <param name="wNumber">웰 1 베이스 번호.</param>
        /// <param name="f">필드 인덱스.</param>
        public void ExecAnalysisOneField(int t, int wIndex, int wNumber, int f)
        {
            // Keyed by channel number; only channels that take every slice of the Z setting (All),
            // the stack the Z series and the analyser's slice count expect, get an entry.
            var imageInfo = new ChannelImageStack<YCVImage>();

            //채널수만큼 반복한다.
            foreach (var ch in MeasurementProtocol.ImagingProtocol.EnabledChannels)
            {
                if (ch.ZParameter.ZStackMode == EChannelZStackMode.All)
                {
                    //이미지 커서를 생성함.
                    var cursor = new ImageCursor() { TimePointIndex = t, FieldIndex = f, WellIndex = wIndex, WellNumber = wNumber, ChannelIndex = ch.Number };
                    ImageStack<YCVImage> stack = new ImageStack<YCVImage>();
                    int[] zs = MeasurementProtocol.AnalysisProtocol.AnalysisSequenceSetting.ZSeries.ItemValues;
                    // A null Z series, or one whose count equals the imaging slice count, means
                    // every acquired slice is read directly. Any other count is handed to
                    // ConvertDelig, whose default returns null, so a null stack is added unless it
                    // is replaced.
                    if (zs == null || MeasurementProtocol.ImagingProtocol.ZSetting.Slices == zs.Count())
                    {
                        //2D의 경우에는 Description을 읽지 않기 때문에 3D로 인식되어지지 않는다. 3D분석을 위하여 각 각 슬라이스를 읽어서 넣어준다.
                        var slices = ImageDatabase.GetDyanmicImage(cursor, true);
                        foreach (var slice in slices)
                        {
                            // Keyed by the slice's own Z so the stack order follows the stored
                            // description, not the read order. A repeated Z value makes Add throw.
                            stack.Add(slice.Description.Z, slice);
                        }
                        // The same cursor is reused. Mip and Sum are set as a pair so each read
                        // returns only that projection, and MIP must be switched off before the
                        // sum read.
                        cursor.Mip = true;
                        cursor.Sum = false;
                        var mip = ImageDatabase.GetDyanmicImage(cursor, true);
                        // A missing MIP or sum image leaves that property unset instead of
                        // failing.
                        if (mip.Count > 0)
                            stack.MIPImage = mip[0];
                        cursor.Mip = false;
                        cursor.Sum = true;
                        var sum = ImageDatabase.GetDyanmicImage(cursor, true);
                        if (sum.Count > 0)
                            stack.SumImage = sum[0];
                    }
                    else
                        stack = ConvertDelig.Invoke(ImageDatabase, cursor, zs, ImageAnalyzer.SourceImageInfoDic[cursor.ChannelIndex.Value], ch);
                    //이미지 정보 목록에 추가해준다.
                    imageInfo.Add(cursor.ChannelIndex.Value, stack);
                }
            }
            try
            {
                // The registration is never disposed, so each call adds another Abort callback to
                // the same token. If the token is already cancelled, Abort runs immediately,
                // before analysis starts.
                CancelToken.Register(() =>
                {
                    ImageAnalyzer.Abort();
                });

                // Handlers are attached only for this call and detached in finally, so repeated
                // calls on a shared analyzer do not add duplicate subscribers, even if analysis
                // throws.
                ImageAnalyzer.DetailsInformationMessageEvent += ProgressChanged;
                ImageAnalyzer.OneFieldCompletedEvent += UpdateImage;
                ImageAnalyzer.ExceptionMessageEvent += ExceptionAction;
                //System.Collections.Generic.Dictionary<int,ImageStack<YCVImage>> 안에 (채널인덱스, 2D, 3D 정보)
                ImageAnalyzer.AnalysisImageObject(imageInfo);

            }
            finally
            {
                ImageAnalyzer.DetailsInformationMessageEvent -= ProgressChanged;
                ImageAnalyzer.OneFieldCompletedEvent -= UpdateImage;
                ImageAnalyzer.ExceptionMessageEvent -= ExceptionAction;
            }
            // Abort stops the analyzer without an exception, so cancellation is raised here after
            // the handlers are detached.
            CancelToken.ThrowIfCancellationRequested();
        }
        /// <summary>
        /// 지정 객체만 분석함.
        /// </summary>
        /// <param name="t">시간 인덱스.</param>
        /// <param name="wIndex">웰 인덱스.</param>
        /// <param name="wellNumber">웰 번호.</param>
        /// <param name="f">필드 인덱스.</param>
        /// <param name="objName">객체 이름.</param>
        public void ExecAnalysisSingleObject(int t, int wIndex, int wellNumber, int f, string objName)
        {
            // objName is not used; the whole field is analysed.
            ExecAnalysisOneField(t, wIndex, wellNumber, f);
        }
    }
}
