using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using WeldaLio.Bo.Core;

/// <summary>
/// Posts url-encoded fields to one address, through the proxy when the settings name one, and
/// reads the answer.
/// </summary>
internal sealed class HttpSender
{
    private readonly ProxySettings _proxySettings;
    private string _url;
    private HttpWebResponse _response;

    public HttpSender(ProxySettings proxySettings)
    {
        _proxySettings = proxySettings;
    }

    public void SetUrl(string url)
    {
        _url = url;
    }

    /// <summary>
    /// True when the server answers with a 2xx status.
    /// </summary>
    public bool SendPostRequest(List<KeyValuePair<string, string>> values, string contentType)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_url);
            request.Method = "POST";
            request.ContentType = contentType;
            request.Proxy = CreateProxy();
            byte[] body = Encoding.ASCII.GetBytes(string.Join("&",
                values.Select(value => Uri.EscapeDataString(value.Key) + "=" + Uri.EscapeDataString(value.Value))));
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            _response = (HttpWebResponse)request.GetResponse();
        }
        catch (Exception)
        {
            return false;
        }
        return (int)_response.StatusCode / 100 == 2;
    }

    private IWebProxy CreateProxy()
    {
        if (_proxySettings == null || string.IsNullOrEmpty(_proxySettings.Address)) return null;
        WebProxy proxy = new WebProxy(_proxySettings.Address);
        if (!string.IsNullOrEmpty(_proxySettings.UserName))
        {
            proxy.Credentials = new NetworkCredential(_proxySettings.UserName, _proxySettings.Password);
        }
        return proxy;
    }

    /// <summary>
    /// False when there is no answer or it is longer than maxBytes.
    /// </summary>
    public bool GetResponseData(int maxBytes, out byte[] data, out Encoding encoding)
    {
        data = null;
        encoding = null;
        if (_response == null) return false;
        using (_response)
        using (Stream stream = _response.GetResponseStream())
        using (MemoryStream buffer = new MemoryStream())
        {
            byte[] chunk = new byte[4096];
            int read;
            while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
            {
                buffer.Write(chunk, 0, read);
                if (buffer.Length > maxBytes) return false;
            }
            data = buffer.ToArray();
            encoding = string.IsNullOrEmpty(_response.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(_response.CharacterSet);
        }
        return true;
    }
}
