/*
 * Checks the per-group value counters. Add changes the count of one value in one group. FreeSlot
 * tells how many values a group lacks, and GetValueMask sets bit v-1 for each value present. The
 * copy constructor copies the counts.
 */
using Sudoku2;
using Xunit;

namespace Sudoku2.Tests
{
    /// <summary>
    /// Value counts per group.
    /// </summary>
    public class ValCountTests
    {
        [Fact]
        public void ValCount9_CountsMissingValuesMaskAndCopy()
        {
            ValCount9 valCount = new ValCount9();
            valCount.Add(8, 3, +1);
            valCount.Add(8, 3, +1);
            valCount.Add(8, 9, +1);
            valCount.Add(7, 1, +1);

            Assert.Equal(2, valCount[8, 3]);
            // Group 8 holds 3 twice and 9 once, so 7 of 9 values are missing. The mask is bit 2
            // plus bit 8, which is 0x104.
            Assert.Equal(7, valCount.FreeSlot(8));
            Assert.Equal(0x104, valCount.GetValueMask(8));
            Assert.Equal(0x1, valCount.GetValueMask(7));

            valCount.Add(8, 3, -1);
            // After one decrement, 3 is still counted once, so FreeSlot stays 7. It only frees
            // once the count reaches zero.
            Assert.Equal(7, valCount.FreeSlot(8));
            valCount.Add(8, 3, -1);
            Assert.Equal(8, valCount.FreeSlot(8));

            ValCount9 copy = new ValCount9(valCount);
            Assert.Equal(0x100, copy.GetValueMask(8));
            Assert.Equal(1, copy[7, 1]);
        }

        [Fact]
        public void ValCount16_MaskAndCopy()
        {
            ValCount16 valCount = new ValCount16();
            valCount.Add(15, 16, +1);
            // Value 16 sets bit 15, so the mask is 0x8000. That leaves 15 of the 16 values
            // missing.
            Assert.Equal(0x8000, valCount.GetValueMask(15));
            Assert.Equal(15, valCount.FreeSlot(15));

            ValCount16 copy = new ValCount16(valCount);
            Assert.Equal(1, copy[15, 16]);
            Assert.Equal(0x8000, copy.GetValueMask(15));
        }
    }
}
