using System.IO;

namespace PeldeRen
{
    /// <summary>
    /// Helpermethods for working with the streams.
    /// </summary>
    public static class StreamHelper
    {

        /// Copies the contents of input to output. Doesn't close the streams.
        public static void copyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[4096];
            int len;
            // Read returns 0 only at end of stream; an empty input leaves the output empty.
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, len);
            }
            // Rewinding lets the caller read the copy from the start; the input position is not
            // restored.
            if(output.CanSeek)
            {
                output.Position = 0;
            }
        }
    }
}
