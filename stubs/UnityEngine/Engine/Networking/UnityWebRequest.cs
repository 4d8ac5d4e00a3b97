// Stand-in for UnityEngine.Networking's UnityWebRequest: sends nothing; every request fails with a connection error as soon as it is sent.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
	public interface IMultipartFormSection
	{
		string sectionName { get; }
		byte[] sectionData { get; }
		string fileName { get; }
		string contentType { get; }
	}

	public class MultipartFormDataSection : IMultipartFormSection
	{
		readonly string mName;
		readonly byte[] mData;
		readonly string mContentType;

		public MultipartFormDataSection(string name, string data) : this(name, Encoding.UTF8.GetBytes(data ?? ""), "text/plain; encoding=utf-8") { }
		public MultipartFormDataSection(string data) : this(null, data) { }
		public MultipartFormDataSection(string name, byte[] data) : this(name, data, null) { }

		public MultipartFormDataSection(string name, byte[] data, string contentType)
		{
			if (data == null || data.Length < 1) throw new ArgumentException("Cannot create a multipart form data section without body data");
			mName = name;
			mData = data;
			mContentType = contentType;
		}

		public string sectionName { get { return mName; } }
		public byte[] sectionData { get { return mData; } }
		public string fileName { get { return null; } }
		public string contentType { get { return mContentType; } }
	}

	public class MultipartFormFileSection : IMultipartFormSection
	{
		readonly string mName;
		readonly byte[] mData;
		readonly string mFileName;
		readonly string mContentType;

		public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
		{
			if (data == null || data.Length < 1) throw new ArgumentException("Cannot create a multipart form file section without body data");
			mName = string.IsNullOrEmpty(name) ? "file" : name;
			mData = data;
			mFileName = string.IsNullOrEmpty(fileName) ? "file.dat" : fileName;
			mContentType = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
		}

		public MultipartFormFileSection(string name, string data, Encoding dataEncoding, string fileName)
			: this(name, (dataEncoding ?? Encoding.UTF8).GetBytes(data ?? ""), fileName, "text/plain") { }

		public string sectionName { get { return mName; } }
		public byte[] sectionData { get { return mData; } }
		public string fileName { get { return mFileName; } }
		public string contentType { get { return mContentType; } }
	}

	public class DownloadHandler : IDisposable
	{
		/// <summary>
		/// Always empty, even after a send, since nothing is downloaded; Unity's buffer handler
		/// gives the received body bytes and their decoded text.
		/// </summary>
		public byte[] data { get { return new byte[0]; } }
		public string text { get { return ""; } }
		public bool isDone { get; internal set; }
		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public class UploadHandler : IDisposable
	{
		readonly byte[] mData;

		internal UploadHandler(byte[] data) { mData = data ?? new byte[0]; }

		public byte[] data { get { return mData; } }
		public string contentType { get; set; }
		public void Dispose() { }
	}

	/// <summary>The operation a sent request yields; already done, so a coroutine waiting on it goes on next frame.</summary>
	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request)
		{
			webRequest = request;
		}

		public UnityWebRequest webRequest { get; private set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result
		{
			InProgress = 0,
			Success = 1,
			ConnectionError = 2,
			ProtocolError = 3,
			DataProcessingError = 4
		}

		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		readonly Dictionary<string, string> mRequestHeaders = new Dictionary<string, string>();
		UnityWebRequestAsyncOperation mOperation;
		bool mDisposed;
		bool mAborted;

		public UnityWebRequest() { }

		public UnityWebRequest(string url) { this.url = url; }

		public UnityWebRequest(string url, string method) : this(url) { this.method = method; }

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
		{
			// The body is only the sections' raw bytes run together, with no boundary or
			// per-section headers, and the content type carries no boundary; Unity builds a full
			// multipart body. Section names, file names and content types are dropped.
			List<byte> body = new List<byte>();
			if (multipartFormSections != null)
			{
				foreach (IMultipartFormSection section in multipartFormSections)
				{
					if (section != null && section.sectionData != null) body.AddRange(section.sectionData);
				}
			}
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandler(body.ToArray()));
			request.uploadHandler.contentType = "multipart/form-data";
			return request;
		}

		public static UnityWebRequest Post(string uri, string postData)
		{
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandler(Encoding.UTF8.GetBytes(postData ?? "")));
		}

		/// <summary>Sends nothing: no host is reached, so the request has failed by the time this returns.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (mDisposed) throw new ObjectDisposedException("UnityWebRequest");
			if (mOperation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be changed");
			mOperation = new UnityWebRequestAsyncOperation(this);
			mOperation.Complete();
			return mOperation;
		}

		public void Abort() { mAborted = true; }

		/// <summary>True once sent.</summary>
		public bool isDone { get { return mOperation != null; } }

		public Result result
		{
			get
			{
				if (!isDone) return Result.InProgress;
				// Every sent request, aborted or not, reports ConnectionError, so isHttpError is
				// never true and isNetworkError is true once sent.
				return Result.ConnectionError;
			}
		}

		public bool isNetworkError { get { return result == Result.ConnectionError; } }
		public bool isHttpError { get { return result == Result.ProtocolError; } }

		public string error
		{
			get
			{
				if (!isDone) return null;
				return mAborted ? "Request aborted" : "Cannot connect to destination host";
			}
		}

		public string GetResponseHeader(string name) { return null; }

		public void Dispose()
		{
			if (mDisposed) return;
			mDisposed = true;
			if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
			if (disposeUploadHandlerOnDispose && uploadHandler != null) uploadHandler.Dispose();
		}
	}
}
