namespace NatSuite.Recorders.Clocks {

    using UnityEngine;

    /// <summary>
    /// Media clock for Recorders.
    /// </summary>
    public interface IClock {

        /// <summary>
        /// Get the clock timestamp in nanoseconds.
        /// </summary>
        long timestamp { get; }
    }
}
