/*
 * Data shapes for cloud-save calls: list requests by document_id, preview updates with a
 * version_id and a data string, and messages to get or set the server time.
 * GetCloudSaveListResponse holds a list of CloudSaveItem, which sits in the global namespace
 * rather than in PriroNix.Online.CloudSave.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CloudSaveItem
{
	public int cloudsave_id;
	public string document_id;
	public string version_id;
	public string data;
	public string last_update;
}

namespace PriroNix.Online.CloudSave
{
	[Serializable]
	public class SetTimeRequest
	{
		public string time;
	}

	[Serializable] 
	public class GetCloudSaveListRequest
	{
		public string document_id;
	}

	[Serializable] 
	public class UpdateCloudSavePreviewRequest
	{
		public string document_id;
		public string version_id;
		public string data;

		/// <summary>
		/// The key is private and can be reached only through SetKey and GetKey, unlike the public
		/// request fields above it.
		/// </summary>
		private string key;

		public void SetKey(string inKey)
		{
			key = inKey;
		}

		public string GetKey()
		{
			return key;
		}
	}

	[Serializable] 
	public class GetTimeResponse
	{
		public string time;
		public long timestamp;
	}

	[Serializable] 
	public class SetTimeResponse
	{
		public string server_time;
		public string update_time;
	}

	[Serializable] 
	public class GetCloudSaveListResponse
	{
		public List<CloudSaveItem> list;
	}

	[Serializable] 
	public class UpdateCloudSavePreviewResponse
	{
		public int affected_row;
		public int error;
		public string message;
	}
}
