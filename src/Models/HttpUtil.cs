/*
 * Sends signed HTTP requests and returns each response body as a string. Get and Put both run the
 * URI through SignUtil.AddSignToUri before creating the request. Put goes through
 * CommonHttpRequest, which writes a UTF-8 JSON body before reading the reply. Responses are read
 * to the end as UTF-8, and the reader and response are closed in finally blocks even when reading
 * throws.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;

namespace asp.net.Models
{
    public class HttpUtil
    {
        public static string Put(string data, string uri)
        {
            return CommonHttpRequest(data, uri, "PUT");
        }

        private static String CommonHttpRequest(string data, string uri,String type)
        {
            uri = SignUtil.AddSignToUri(uri);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            byte[] bodyBuffer = Encoding.GetEncoding("UTF-8").GetBytes(data);
            request.Method = type;
            // ContentLength must be the byte count, not the character count: "aé" is two
            // characters but three UTF-8 bytes, so the length is 3.
            request.ContentLength = bodyBuffer.Length;
            request.ContentType = "application/json;charset=utf-8";
            request.MaximumAutomaticRedirections = 1;
            request.AllowAutoRedirect = true;
            Stream stream = request.GetRequestStream();
            try
            {
                stream.Write(bodyBuffer, 0, bodyBuffer.Length);
            }
            finally
            {
                stream.Close();
            }
            // GetResponse throws a WebException for error status codes, so a failed call ends in
            // an exception rather than a returned body.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream() ?? throw new NoNullAllowedException(), Encoding.UTF8);
            try
            {
                string responseStr = reader.ReadToEnd();
                return responseStr;
            }
            finally
            {
                reader.Close();
                response.Close();
            }
        }

        public static String Get(string uri)
        {
            uri = SignUtil.AddSignToUri(uri);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.ContentType = "application/json;charset=utf-8";
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream() ?? throw new NoNullAllowedException(), Encoding.UTF8);
            try
            {
                String responseStr = reader.ReadToEnd();
                return responseStr;
            }
            finally
            {
                reader.Close();
                response.Close();
            }
        }
    }
}
