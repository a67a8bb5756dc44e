/*
 * Mail attachment record whose bytes are held in memory but excluded from LiteDB storage. Size is
 * stored and kept in step by the Data setter. Dispose drops the byte array once, and Size keeps
 * the last length.
 */
using System;
using LiteDB;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;

namespace Lanmeria.TIProxyService.Lib.DB.KIM.Model
{
	public class KimMailAttachment : IDisposable
	{
		public KimMailAttachment()
		{

		}

		/// <summary>
		/// Data is set to null through its setter, so Size becomes zero; only the IDs and the file
		/// name come from the DTO.
		/// </summary>
		public KimMailAttachment(DTO_KimMailAttachment dto)
			: this()
		{
			Id = new ObjectId(dto.AttachmentID);
			MailId = new ObjectId(dto.MailID);
			FileName = dto.Filename;
			Data = null;
		}


		public ObjectId Id { get; set; }
		public ObjectId MailId { get; set; }
		public string FileName { get; set; }
		private int size;

		public int Size
		{
			get { return size; }
			internal set { size = value; }
		}

		private byte[] data = null;

		[BsonIgnore]
		public byte[] Data
		{
			get { return data; }
			set
			{
				data = value;
				size = value != null ? value.Length : 0;
			}
		}


		#region IDisposable Support
		private bool disposedValue = false; // Dient zur Erkennung redundanter Aufrufe.

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				data = null;
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

	}
}
