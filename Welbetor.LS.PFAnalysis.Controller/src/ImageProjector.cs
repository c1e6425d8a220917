/*
 * Turns a list of images into one projected image by picking a projector for each ProjectionType,
 * and holds the offset subtraction the projectors apply at the end. Projection looks the type up
 * in a static table of functions. MinIP, MaxIP, AveIP and SumIP pass the meta channel's
 * OffsetValue, and DPC passes the projection parameter. None, WhiteAfterBlack and DPCOverwrite map
 * to null, which Projection turns into NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Image;
using System.Collections.Concurrent;
using Welbetor.LS.PFUtility.Log;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.Controller
{
    class ImageProjector
    {
        /// <summary>
        /// A type missing from the table makes the indexer in Projection throw
        /// KeyNotFoundException, not NotImplementedException.
        /// </summary>
        private static Dictionary<ProjectionType, Func<Channel, Model.Channel, IProjectionParameter, List<ImageData>, IImage>> projectorDic
            = new Dictionary<ProjectionType, Func<Channel, Model.Channel, IProjectionParameter, List<ImageData>, IImage>>()
            {
                {  ProjectionType.None, null },
                { ProjectionType.MinIP, (metaCh,virtualCh,parameter,list) =>
                    {
                        // 投影仕様には輝度補正が入っていないため、ここで補正する
                        return MinImageProjector.Projection(list, metaCh.OffsetValue);
                    }
                },
                { ProjectionType.MaxIP, (metaCh, virtualCh, parameter, list) =>
                    {
                        // 投影仕様には輝度補正が入っていないため、ここで補正する
                        return MaxImageProjector.Projection(list, metaCh.OffsetValue);
                    }
                },
                { ProjectionType.AveIP , (metaCh, virtualCh, parameter, list) =>
                    {
                        return AverageImageProjector.Projection(list, metaCh.OffsetValue);
                    }
                },
                { ProjectionType.SumIP, (metaCh, virtualCh, parameter, list) =>
                    {
                        return SumImageProjector.Projection(list, metaCh.OffsetValue);
                    }
                },
                { ProjectionType.WhiteAfterBlack, null},
                { ProjectionType.DPC, (metaCh, virtualCh, parameter, list) =>
                    {
                        return DPCImageProjector.Projection(list, parameter);
                    }
                },
                { ProjectionType.DPCOverwrite, null },
            };

        public static Image.IImage Projection(ProjectionType type, Channel metaCh, Model.Channel virtualCh, IProjectionParameter parameter, List<ImageData> list)
        {
            Func<Channel, Model.Channel, IProjectionParameter, List<ImageData>, IImage> func = projectorDic[type];
            if (func == null)
            {
                throw new NotImplementedException();
            }

            return func.Invoke(metaCh, virtualCh, parameter, list);
        }

        /// <summary>
        /// Subtracts baseLineOffset from every 16-bit pixel in place, flooring at zero: with offset
        /// 100, a pixel of 250 becomes 150 and one of 80 becomes 0. The offset is truncated to
        /// ushort, so 100.7 acts as 100. Null or empty images and a zero offset are left untouched.
        /// </summary>
        internal unsafe static void DiffBaseIntensityOffset(IImage image, double baseLineOffset)
        {
            if (image == null || image.DataSize == 0 || baseLineOffset == 0)
            {
                return;
            }

            // Rows are split into ranges handled in parallel, and each row is written by one task
            // only, so no locking is needed. Stride is in bytes, hence the byte pointer before the
            // ushort cast.
            var scanLinePartitioner = Partitioner.Create(0, image.Height);
            ushort baseLineOffset_ushort = (ushort)baseLineOffset;

            Parallel.ForEach<Tuple<int, int>>(scanLinePartitioner,
             (range, loopState) =>
             {
                 for (int y = range.Item1; y < range.Item2; ++y)
                 {
                     var ptr = (ushort*)((byte*)image.ImageData + y * image.Stride);
                     for (int x = 0; x < image.Width; ++x, ++ptr)
                     {
                         if (*ptr > baseLineOffset_ushort)
                         {
                             *ptr = (ushort)(*ptr - baseLineOffset_ushort);
                         }
                         else
                         {
                             *ptr = 0;
                         }
                     }
                 }
             });
        }
    }
}
