using System;
using System.IO;
using System.Security.Cryptography;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// Write-only stream that encrypts what is written with AES-256-CBC (key = SHA-256 of the given
	/// bytes) into the base stream, which starts with the random 16-byte IV. Close writes the final
	/// block and closes the base stream.
	/// </summary>
	public class EncryptStream : Stream
	{
		Stream base_;
		CryptoStream crypto_;

		public EncryptStream(Stream baseStream, byte[] key)
		{
			base_ = baseStream;
			using (Aes aes = Aes.Create())
			using (SHA256 sha = SHA256.Create())
			{
				aes.Key = sha.ComputeHash(key);
				base_.Write(aes.IV, 0, aes.IV.Length);
				crypto_ = new CryptoStream(base_, aes.CreateEncryptor(), CryptoStreamMode.Write);
			}
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return crypto_ != null; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

		/// <summary>
		/// Passes the whole blocks written so far on to the base stream; the last partial block
		/// waits for Close.
		/// </summary>
		public override void Flush()
		{
			crypto_.Flush();
			base_.Flush();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			crypto_.Write(buffer, offset, count);
		}

		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing && crypto_ != null)
			{
				crypto_.Dispose();
				crypto_ = null;
			}
			base.Dispose(disposing);
		}
	}
}
