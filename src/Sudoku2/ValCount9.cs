namespace Sudoku2
{
    public sealed class ValCount9 : ValCount
    {
        /// <summary>
        /// Create a new instance of the ValCount9 class and initialise the
        /// counts to zero.
        /// </summary>
        public ValCount9()
            : base(9)
        {
        }

        /// <summary>
        /// Creates a new instance of the ValCount9 class as a copy of the
        /// specified instance
        /// </summary>
        /// <param name="valCount">The instance to use to populate this one
        /// </param>
        public ValCount9(ValCount9 valCount)
            : this()
        {
            // The base constructor has already sized the arrays for nine digits before the copy.
            valCount.CopyTo(this);
        }

        /// <summary>
        /// Indexer for getting a count
        /// </summary>
        /// <param name="iPos">The position (group) of the count</param>
        /// <param name="iVal">The value of the count</param>
        /// <returns>The count indicated</returns>
        public sealed override int this[int iPos, int iVal]
        {
            get
            {
                // Counts are stored flat, nine per group, digit 1 at offset 0. For example, group
                // 2, digit 5 gives 2 * 9 + 4 = 22.
                return m_arrCount[iPos * m_iValCount + (iVal - 1)];
            }
        }

        /// <summary>
        /// Add an increment to a particular count
        /// </summary>
        /// <remarks>
        /// This is an often used method and it has been optimised to do as
        /// little as possible. In doing so, it can only increment or
        /// decrement the count by 1
        /// </remarks>
        /// <param name="iPos">The position of the count to affect</param>
        /// <param name="iVal">The value of the count to affect</param>
        /// <param name="iInc">The amount to increment the count 
        /// (either +1 or -1)</param>
        public override sealed void Add(int iPos, int iVal, int iInc)
        {
            // Find the offset in the m_arrCount array for the element
            // being accessed.
            int iOffset = iPos * m_iValCount + (iVal - 1);

            // Set the current state 
            int iState = m_arrCount[iOffset];

            // The per-group slot tally changes only when a digit's count crosses between 0 and 1,
            // so it always equals the number of distinct digits present in the group. This test
            // relies on iInc being exactly +1 or -1; any other step would skip the crossing.
            if (iInc == -1 && iState == 1)
            {
                --m_arrUsedSlotPerGroup[iPos];
            }
            else if (iInc == 1 && iState == 0)
            {
                ++m_arrUsedSlotPerGroup[iPos];
            }

            // The cast to short matches the array's element type; the tally above has already been
            // adjusted using the old count.
            m_arrCount[iOffset] += (short)iInc;
        }
    }
}
