/*
 * Splits an index range of the given size into chunks of 262144 (512 squared) for parallel loops.
 */
using System;
using System.Collections.Concurrent;

namespace Welbetor.LS.ICM.Util
{
  public class PartitionerUtil
  {
    /// <summary>
    /// Example: size 600000 gives [0,262144), [262144,524288) and [524288,600000).
    /// </summary>
    public static OrderablePartitioner<Tuple<int, int>> CreateImagePartitioner(int size)
    {
      // 512x512ごとにタスク分割
      return Partitioner.Create(0, size, (int)Math.Pow(512, 2));
    }
  }
}
