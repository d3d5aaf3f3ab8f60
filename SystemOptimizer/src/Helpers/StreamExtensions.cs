using System.IO;

namespace SystemOptimizer.Helpers
{
	/// <summary>
	/// This static class defines an extension method to the class Stream.
	/// </summary>
	public static class StreamExtensions
	{
		#region Extension methods

		/// <summary>
		/// Copies from the input's current position until Read returns 0. Neither stream is
		/// flushed, closed or rewound.
		/// </summary>
		public static void CopyTo(this Stream input, Stream output)
		{
			// 16 * 1024 = 16384 bytes per read.
			byte[] buffer = new byte[16 * 1024]; // Fairly arbitrary size
			int bytesRead;

			while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, bytesRead);
			}
		}

		#endregion
	}
}
