namespace NatSuite.Recorders {

    using System.Threading.Tasks;

    /// <summary>
    /// A media recorder for creating media files from captured video and audio samples.
    /// </summary>
    public interface IMediaRecorder {

        /// <summary>
        /// Dimensions of previewed video.
        /// </summary>
        (int width, int height) frameSize { get; }

        /// <summary>
        /// Commit a pixel image to the recording.
        /// </summary>
        /// <param name="pixelBuffer">Pixel buffer object.</param>
        /// <param name="timestamp">Timestamp for the media sample.</param>
        void CommitFrame<T> (T[] pixelBuffer, long timestamp) where T : struct;

        /// <summary>
        /// Commit a pixel image to the recording.
        /// </summary>
        /// <param name="nativeBuffer">Native pixel buffer object.</param>
        /// <param name="timestamp">Timestamp for the media sample.</param>
        void CommitFrame (System.IntPtr nativeBuffer, long timestamp);

        /// <summary>
        /// Commit audio samples to the recording.
        /// </summary>
        /// <param name="sampleBuffer">Audio sample buffer.</param>
        /// <param name="timestamp">Timestamp for the media sample.</param>
        void CommitSamples (float[] sampleBuffer, long timestamp);

        /// <summary>
        /// Finish writing the recording.
        /// Returns the path to the media file.
        /// </summary>
        Task<string> FinishWriting ();
    }
}
