/*
 * Wraps an HttpResponseMessage behind IDelegateHttpResponseMessage, exposing status, headers and
 * content reads. It also records a SocketError and whether the response was missing. A null
 * response is replaced by a 404 message, so every member can read _responseEntity without null
 * checks.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Net.Sockets;

namespace RoleSettingApp.Models;

/// <summary>
/// HttpResponseMessageデリゲータ
/// </summary>
public class HttpResponseMessageDelegater : IDelegateHttpResponseMessage, IDisposable
{
    /// <summary>
    /// HttpResponseMessage
    /// </summary>
    private readonly HttpResponseMessage _responseEntity;

    /// <summary>
    /// HttpResponseMessageDelegater生成
    /// </summary>
    /// <param name="response">HttpResponseMessage</param>
    /// <param name="socketError">SocketError</param>
    public HttpResponseMessageDelegater(HttpResponseMessage response, SocketError socketError = SocketError.Success)
    {
        // A null response is treated as a timeout: IsTimeout becomes true and a new 404 message
        // stands in, so IsSuccessStatusCode is false.
        if (response == null)
        {
            IsTimeout = true;
            
            _responseEntity = new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.NotFound
            };
        }
        else
        {
            IsTimeout = false;

            _responseEntity = response;
        }

        // SocketError is recorded exactly as passed and is independent of the response; callers in
        // HttpCommunication pass Success or rely on the default.
        SocketError = socketError;
    }

    /// <summary>
    /// HTTP通信結果即期
    /// </summary>
    public bool IsSuccessStatusCode => _responseEntity.IsSuccessStatusCode;

    /// <summary>
    /// HTTP通信ステータスコード即期
    /// </summary>
    public HttpStatusCode StatusCode => _responseEntity.StatusCode;

    /// <summary>
    /// HTTPレスポンスヘッダー情報プロパティアクセサ
    /// </summary>
    public HttpResponseHeaders Headers => _responseEntity.Headers;

    /// <summary>
    /// SocketErrorプロパティアクセサ
    /// </summary>
    public SocketError SocketError { get; private set; }

    /// <summary>
    /// IsTimeoutプロパティアクセサ
    /// HttpResponseMessageEntityがnullの場合にtrueを返却すること
    /// </summary>
    public bool IsTimeout { get; }
    
    /// <summary>
    /// Dispose処理
    /// </summary>
    public void Dispose()
    {
        // Disposes the wrapped message, including the 404 substitute when the response was null.
        _responseEntity.Dispose();
    }

    /// <summary>
    /// HTTPコンテンツを非同期でストリームとして読み込む
    /// </summary>
    /// <returns>Streamの非同期読み取り操作を表す、タスク オブジェクト</returns>
    public Task<Stream> ReadAsStreamAsync() => _responseEntity.Content.ReadAsStreamAsync();

    /// <summary>
    /// HTTPコンテンツを非同期で文字列に変換
    /// </summary>
    /// <returns>コンテンツを文字列に変換した結果</returns>
    public Task<string> ReadAsStringAsync() => _responseEntity.Content.ReadAsStringAsync();
}
