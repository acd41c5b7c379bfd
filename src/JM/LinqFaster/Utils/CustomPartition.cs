/*
 * Creates range partitioners over [0, len) for parallel loops, either per element or per whole
 * SIMD chunk index.
 */
using System;
using System.Collections.Concurrent;

namespace JM.LinqFaster.Utils
{
    internal static class CustomPartition
    {
        public static OrderablePartitioner<Tuple<int, int>> MakePartition(int len, int? batchSize)
        {
            if (!batchSize.HasValue)
            {
                return Partitioner.Create(0, len);
            }

            return Partitioner.Create(0, len, batchSize.Value);
        }

        public static OrderablePartitioner<Tuple<int, int>> MakeSIMDPartition(int len, int chunkSize, int? batchSize)
        {
            // Only full chunks are counted: len 10 with chunkSize 4 gives 2 chunks covering
            // elements 0 to 7, and the last 2 fall outside every range.
            int chunkCount = (len - len % chunkSize) / chunkSize;

            if (!batchSize.HasValue)
            {
                // With fewer chunks than processors the quotient is 0, so the range size
                // is kept at least 1.
                return Partitioner.Create(0, chunkCount, Math.Max(1, chunkCount / Environment.ProcessorCount));
            }

            return Partitioner.Create(0, chunkCount, batchSize.Value);
        }
    }
}
