namespace RTMultiSim.Resources
{
    /// <summary>
    /// The program's message texts.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The message of a state change that the state machine does not allow.
        /// </summary>
        public const string UnreachableState = "The state cannot be reached from the current state";
    }
}
