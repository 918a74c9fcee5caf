using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace FgwCloud
{
	/// <summary>
	/// HTTP client of the cloud API.
	/// httpRequest sends baseUrl + "/" + apiName; the query goes into the URL. POST bodies by form
	/// type: 0 the JSON text of jsonBody; 1 and 2 the file uploadPath as multipart/form-data
	/// (part "file" or "filedata"); 3 multipart with the JSON (part "json"), the file (part "file",
	/// named info.strFileName) and info.strRequestVersion (part "version").
	/// The reply body is returned for every HTTP status, error statuses included; null only when
	/// no reply came.
	/// </summary>
	public static class FGCHttpUtil
	{
		/// <summary>
		/// Timeout of one request in milliseconds.
		/// </summary>
		public static int TIMEOUT = 100000;

		public static MemoryStream httpRequest(string strBaseUrl, string strApiName, string strQuery,
			int nMethod, int nFormType, ref HttpStatusCode httpStatus, ref string strMessage,
			StreamReader srJsonBody, string strUploadFilePath, FGCParamInfo fgcInfo)
		{
			string strUrl = strBaseUrl.TrimEnd('/') + "/" + strApiName;
			if (!string.IsNullOrEmpty(strQuery))
			{
				strUrl += "?" + strQuery;
			}

			HttpWebResponse response = null;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strUrl);
				request.Timeout = TIMEOUT;
				request.ReadWriteTimeout = TIMEOUT;

				if (nMethod == (int)HTTP_METHOD.eMETHOD_POST)
				{
					request.Method = "POST";
					byte[] body;
					byte[] json = new UTF8Encoding(false).GetBytes((srJsonBody != null) ? srJsonBody.ReadToEnd() : "");
					int nBodyType = nFormType & 0xFF;
					if (nBodyType == (int)HTTP_AUTH_TYPE.eFORMTYPE_JSON)
					{
						body = json;
						request.ContentType = "application/json; charset=utf-8";
					}
					else
					{
						string strBoundary = "----FgwCloud" + Guid.NewGuid().ToString("N");
						MemoryStream msBody = new MemoryStream();
						if (nBodyType == (int)HTTP_AUTH_TYPE.eFORMTYPE_NETPRINT)
						{
							WritePart(msBody, strBoundary, "json", null, "application/json; charset=utf-8", json);
							if (fgcInfo != null && fgcInfo.strRequestVersion != null)
							{
								WritePart(msBody, strBoundary, "version", null, null, Encoding.UTF8.GetBytes(fgcInfo.strRequestVersion));
							}
							string strName = (fgcInfo != null && !string.IsNullOrEmpty(fgcInfo.strFileName)) ? fgcInfo.strFileName : FileName(strUploadFilePath);
							WritePart(msBody, strBoundary, "file", strName, "application/octet-stream", File.ReadAllBytes(strUploadFilePath));
						}
						else
						{
							string strPart = (nBodyType == (int)HTTP_AUTH_TYPE.eFORMTYPE_FILELIST) ? "filedata" : "file";
							WritePart(msBody, strBoundary, strPart, FileName(strUploadFilePath), "application/octet-stream", File.ReadAllBytes(strUploadFilePath));
						}
						byte[] end = Encoding.ASCII.GetBytes("--" + strBoundary + "--\r\n");
						msBody.Write(end, 0, end.Length);
						body = msBody.ToArray();
						request.ContentType = "multipart/form-data; boundary=" + strBoundary;
					}
					request.ContentLength = body.Length;
					using (Stream rs = request.GetRequestStream())
					{
						rs.Write(body, 0, body.Length);
					}
				}
				else
				{
					request.Method = "GET";
				}

				try
				{
					response = (HttpWebResponse)request.GetResponse();
				}
				catch (WebException wex)
				{
					// An HTTP error status still has a reply, whose body the callers read.
					response = wex.Response as HttpWebResponse;
					if (response == null)
					{
						strMessage = wex.Message;
						return null;
					}
				}

				httpStatus = response.StatusCode;
				MemoryStream ms = new MemoryStream();
				using (Stream resStream = response.GetResponseStream())
				{
					resStream.CopyTo(ms);
				}
				ms.Position = 0;

				if (!IsRequestOK(httpStatus))
				{
					strMessage = response.StatusDescription;
					if ((nFormType & (int)HTTP_AUTH_TYPE.eFORMTYPE_NMK) != 0 && ms.Length > 0)
					{
						strMessage = new UTF8Encoding(false).GetString(ms.ToArray());
					}
				}
				return ms;
			}
			catch (Exception ex)
			{
				strMessage = ex.Message;
				return null;
			}
			finally
			{
				if (response != null)
				{
					response.Close();
				}
			}
		}

		/// <summary>
		/// True for a 2xx status.
		/// </summary>
		public static bool IsRequestOK(HttpStatusCode httpStatus)
		{
			return (int)httpStatus >= 200 && (int)httpStatus < 300;
		}

		/// <summary>
		/// V1 API: GET of the API under the version 23 server address; returns the reply text
		/// (also for error statuses), or null when no reply came. With bDataConvert each query
		/// value is URL-encoded (UTF-8) first.
		/// </summary>
		public static string httpGet(string strApiName, string strQuery, bool bDataConvert)
		{
			if (bDataConvert)
			{
				strQuery = EncodeQuery(strQuery);
			}
			HttpStatusCode httpStatus = 0;
			string strMessage = "";
			MemoryStream ms = httpRequest(V1BaseUrl(), strApiName, strQuery, (int)HTTP_METHOD.eMETHOD_GET, (int)HTTP_AUTH_TYPE.eFORMTYPE_JSON,
				ref httpStatus, ref strMessage, null, "", null);
			return ReplyText(ms);
		}

		/// <summary>
		/// V1 API: POST of the JSON body; returns the reply text, or null when no reply came.
		/// </summary>
		public static string httpPost(string strApiName, StreamReader srJsonBody)
		{
			HttpStatusCode httpStatus = 0;
			string strMessage = "";
			MemoryStream ms = httpRequest(V1BaseUrl(), strApiName, "", (int)HTTP_METHOD.eMETHOD_POST, (int)HTTP_AUTH_TYPE.eFORMTYPE_JSON,
				ref httpStatus, ref strMessage, srJsonBody, "", null);
			return ReplyText(ms);
		}

		private static string V1BaseUrl()
		{
			return FgwCloudProductInfoV23.FGCProductInfoUtil.SERVERADDRESS + FgwCloudProductInfoV23.FGCProductInfoUtil.APIVERSION;
		}

		private static string ReplyText(MemoryStream ms)
		{
			if (ms == null)
			{
				return null;
			}
			using (ms)
			{
				return new StreamReader(ms, Encoding.UTF8, true).ReadToEnd();
			}
		}

		private static string EncodeQuery(string strQuery)
		{
			if (string.IsNullOrEmpty(strQuery))
			{
				return strQuery;
			}
			string[] arrPairs = strQuery.Split('&');
			for (int i = 0; i < arrPairs.Length; i++)
			{
				int nEq = arrPairs[i].IndexOf('=');
				if (nEq >= 0)
				{
					arrPairs[i] = arrPairs[i].Substring(0, nEq + 1) + HttpUtility.UrlEncode(arrPairs[i].Substring(nEq + 1), Encoding.UTF8);
				}
			}
			return string.Join("&", arrPairs);
		}

		private static void WritePart(MemoryStream ms, string strBoundary, string strName, string strFileName, string strContentType, byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("--").Append(strBoundary).Append("\r\n");
			sb.Append("Content-Disposition: form-data; name=\"").Append(strName).Append("\"");
			if (strFileName != null)
			{
				sb.Append("; filename=\"").Append(strFileName).Append("\"");
			}
			sb.Append("\r\n");
			if (strContentType != null)
			{
				sb.Append("Content-Type: ").Append(strContentType).Append("\r\n");
			}
			sb.Append("\r\n");
			byte[] head = Encoding.UTF8.GetBytes(sb.ToString());
			ms.Write(head, 0, head.Length);
			ms.Write(data, 0, data.Length);
			ms.Write(new byte[] { 13, 10 }, 0, 2);
		}

		private static string FileName(string strPath)
		{
			return strPath.Substring(strPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
		}
	}
}
