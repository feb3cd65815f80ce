namespace Mat3
{
    /// <summary>
    /// Fail codes the board itself raises; they share the numbers of RestrictionType, which the
    /// decision logic switches on.
    /// </summary>
    public static class FailType
    {
        /// <summary>
        /// No move left after every allowed reshuffle (RestrictionType.DEADLOCK).
        /// </summary>
        public const int EmptyMoves = RestrictionType.DEADLOCK;
    }
}
