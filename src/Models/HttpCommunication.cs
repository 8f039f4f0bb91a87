/*
 * Sends GET, POST, DELETE and send-with-option requests through an IDelegateHttpClient and returns
 * each outcome as a FetchResult. Each public Fetch or Delete calls a private Send method. That
 * method calls a Request method on Client, wraps the HttpResponseMessage in an
 * HttpResponseMessageDelegater and pairs it with Client.SslPolicyErrors. The Request methods log
 * any exception from the client call and turn it into a 404 response. The one exception is
 * cancellation through the caller's token, so callers check IsSuccess and StatusCode instead of
 * catching. The caller owns the FetchResult and disposes it to release the response.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace RoleSettingApp.Models;

/// <summary>
/// HTTP通信クラス
/// 
/// 最適化ポイント:
/// - HttpClientを静的に共有してSocket消費を大幅削減
/// - ConnectionLifetimeで定期的にソケットを再生成
/// </summary>
public class HttpCommunication
{
    /// <summary>
    /// ユーザー名
    /// </summary>
    private static string _user;
    
    /// <summary>
    /// パスワード
    /// </summary>
    private static string _pass;
    
    /// <summary>
    /// HttpCommunication生成
    /// </summary>
    /// <param name="userName">ユーザー名</param>
    /// <param name="password">パスワード</param>
    public HttpCommunication(string userName, string password)
    {
        // _user and _pass are static, so every constructor that takes credentials overwrites them
        // for all instances; the delegater then receives the values just stored here.
        _user = userName;
        _pass = password;
        
        this.Client = new HttpClientDelegater(_user, _pass);
    }
    
    /// <summary>
    /// HttpCommunication生成
    /// </summary>
    /// <param name="macAddress">MACアドレス</param>
    /// <param name="userName">ユーザー名</param>
    /// <param name="password">パスワード</param>
    /// <param name="ipType">IPアドレスのタイプ</param>
    /// <param name="isLong">ロング通信かどうか</param>
    public HttpCommunication(string macAddress, string userName, string password, ConnectionIpType ipType, bool isLong)
    {
        _user = userName;
        _pass = password;

        this.Client = new HttpClientDelegater(macAddress, _user, _pass, ipType, isLong);
    }

    /// <summary>
    /// HttpCommunication生成
    /// 認証なし
    /// </summary>
    public HttpCommunication()
    {
        // No credentials are passed to the delegater here; the static fields keep whatever an
        // earlier instance stored but are not used by this constructor.
        this.Client = new HttpClientDelegater();
    }
    
    /// <summary>
    /// HttpCommunication生成
    /// </summary>
    /// <param name="macAddress">MACアドレス</param>
    /// <param name="ipType">IP種別</param>
    /// <param name="isLong">Long側フラグ</param>
    public HttpCommunication(string macAddress, ConnectionIpType ipType, bool isLong)
    {
        // As in the constructor without arguments, no credentials reach the delegater, even if the
        // static fields still hold values from another instance.
        this.Client = new HttpClientDelegater(macAddress, ipType, isLong);
    }
    
    /// <summary>
    /// HttpClientDelegatorプロパティ
    /// </summary>
    public IDelegateHttpClient Client { get; set; }
    
    /// <summary>
    /// ネットワーク転送依頼
    /// </summary>
    /// <param name="url">リンク先</param>
    /// <returns>FetchResult</returns>
    public async Task<FetchResult> Fetch(string url) =>  new FetchResult(await SendGetRequest(url), this.Client.SslPolicyErrors);

    /// <summary>
    /// ネットワーク転送依頼
    /// </summary>
    /// <param name="url">リンク先</param>
    /// <param name="content">リクエストコンテンツ</param>
    /// <returns>FetchResult</returns>
    public async Task<FetchResult> Fetch(string url, HttpContent content) => new FetchResult(await SendPostRequest(url, content), this.Client.SslPolicyErrors);

    /// <summary>
    /// ネットワーク転送依頼
    /// </summary>
    /// <param name="url">リンク先</param>
    /// <param name="token">キャンセルトークン</param>
    /// <returns>FetchResult</returns>
    public async Task<FetchResult> Fetch(string url, CancellationToken token) => new FetchResult(await SendRequest(url, token), this.Client.SslPolicyErrors);
    
    /// <summary>
    /// ネットワーク転送依頼
    /// </summary>
    /// <param name="url">リンク先</param>
    /// <param name="option">情報を完了したとみなすかどうか</param>
    /// <param name="token">キャンセルトークン</param>
    /// <returns>FetchResult</returns>
    public async Task<FetchResult> Fetch(string url, HttpCompletionOption option, CancellationToken token)
    {
        // The request is always a POST with no content; option is handed on to SendAsync, where
        // ResponseHeadersRead returns once headers arrive and ResponseContentRead waits for the
        // whole body.
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
        // Arguments are evaluated left to right, so Client.SslPolicyErrors is read only after the
        // awaited send finishes. If the token cancels the send, the exception reaches the caller
        // and no FetchResult is built.
        return new FetchResult(await SendSendRequest(request, option, token), this.Client.SslPolicyErrors);
    }
    
    /// <summary>
    /// ネットワーク転送依頼
    /// </summary>
    /// <param name="url">リンク先</param>
    /// <returns>FetchResult</returns>
    public async Task<FetchResult> Delete(string url) => new FetchResult(await SendDeleteRequest(url), this.Client.SslPolicyErrors);

    /// <summary>
    /// 一時的なソケットエラーかどうかを判定する
    /// </summary>
    /// <param name="exception">例外</param>
    /// <returns>一時的なソケットエラーか否か</returns>
    private static bool IsTransientSocketError(Exception exception)
    {
        // Walks the exception and then each InnerException until null, so a SocketException
        // wrapped at any depth counts. Example: an HttpRequestException whose inner exception is a
        // SocketException with ConnectionReset returns true.
        for (Exception current = exception; current != null; current = current.InnerException)
        {
            if (current is SocketException socketException)
            {
                if (socketException.ErrorCode == (int)SocketError.NoBufferSpaceAvailable ||
                    socketException.ErrorCode == (int)SocketError.TimedOut || 
                    socketException.ErrorCode == (int)SocketError.ConnectionReset ||
                    socketException.ErrorCode == (int)SocketError.TimedOut)
                {
                    return true;
                }
            }
        }

        // Reached when no exception in the chain is a SocketException with one of the listed
        // codes, and also when exception is null, because the loop body never runs.
        return false;
    }
    
    /// <summary>
    /// NLogのロガー
    /// </summary>
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// GET通信
    /// </summary>
    /// <param name="url">URL</param>
    /// <returns>Task</returns>
    private async Task<IDelegateHttpResponseMessage> SendGetRequest(string url)
    {
        // No socketError argument is given, so the delegater takes the default SocketError.Success
        // like the other Send methods.
        return new HttpResponseMessageDelegater(await GetRequest(url));
    }

    /// <summary>
    /// GET通信
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="token">キャンセルトークン</param>
    /// <returns>Task</returns>
    private async Task<IDelegateHttpResponseMessage> SendRequest(string url, CancellationToken token)
    {
        // The inner call rethrows cancellation requested through token, so this method does too
        // instead of producing a result.
        return new HttpResponseMessageDelegater(await SendGetRequest(url, token), SocketError.Success);
    }
    
    /// <summary>
    /// POST通信
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="content">送信コンテンツ</param>
    /// <returns>Task</returns>
    private async Task<IDelegateHttpResponseMessage> SendPostRequest(string url, HttpContent content)
    {
        return new HttpResponseMessageDelegater(await PostRequest(url, content), SocketError.Success);
    }

    /// <summary>
    /// DELETE通信
    /// </summary>
    /// <param name="url">URL</param>
    /// <returns>Task</returns>
    private async Task<IDelegateHttpResponseMessage> SendDeleteRequest(string url)
    {
        return new HttpResponseMessageDelegater(await DeleteRequest(url), SocketError.Success);
    }
    
    /// <summary>
    /// リクエスト送信通信
    /// </summary>
    /// <param name="request">HTTPリクエスト送信メッセージ</param>
    /// <param name="option">情報を完了したとみなすかどうか</param>
    /// <param name="token">キャンセルトークン</param>
    /// <returns>Task</returns>
    private async Task<IDelegateHttpResponseMessage> SendSendRequest(HttpRequestMessage request, HttpCompletionOption option, CancellationToken token)
    {
        return new HttpResponseMessageDelegater(await SendRequest(request, option, token), SocketError.Success);
    }
    
    /// <summary>
    /// Http GET通信
    /// </summary>
    /// <param name="url">URL</param>
    /// <returns>GET結果返却メッセージ</returns>
    private async Task<HttpResponseMessage> GetRequest(string url)
    {
        try
        {
            // Any exception from the client is caught below; the caller never sees it from this
            // method.
            return await Client.GetAsync(url);
        }
        catch (Exception ex)
        {
            // The URL is the log message, so the entry shows which request failed.
            Logger.Error(ex, url);
            
            // The substitute is a non-null message, so the delegater reports IsTimeout false; the
            // caller sees IsSuccess false and StatusCode NotFound.
            return new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.NotFound
            };
        }
    }

    /// <summary>
    /// Http GET通信
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="token">キャンセルトークン</param>
    /// <returns>GET結果返却メッセージ</returns>
    private async Task<HttpResponseMessage> SendGetRequest(string url, CancellationToken token)
    {
        // If token is cancelled, the OperationCanceledException is rethrown unchanged. A
        // cancellation while token is not cancelled falls to the general handler, as do other
        // errors, and becomes a 404 response.
        try
        {
            return await Client.GetAsync(url, token);
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // キャンセルは呼び出し元へ伝播させる（ラップしない）
            throw;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, url);
            
            // Same 404 substitute as in GetRequest, so a failed GET with a token looks to the
            // caller like a missing resource.
            return new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.NotFound
            };
        }
    }
    
    /// <summary>
    /// Http POST通信
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="content">送信コンテンツ</param>
    /// <returns>POST結果返却メッセージ</returns>
    private async Task<HttpResponseMessage> PostRequest(string url, HttpContent content)
    {
        try
        {
            // content is handed to the client as is; this method neither creates nor disposes it.
            return await Client.PostAsync(url, content);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, url);
            
            // A failed POST yields the same 404 substitute as GET, so the two are told apart only
            // by the log entry.
            return new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.NotFound
            };
        }
    }
    
    /// <summary>
    /// Http DELETE通信
    /// </summary>
    /// <param name="url">URL</param>
    /// <returns>DELETE結果返却メッセージ</returns>
    private async Task<HttpResponseMessage> DeleteRequest(string url)
    {
        try
        {
            // Any exception here is logged and becomes a 404 response, as for GET and POST.
            return await Client.DeleteAsync(url);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, url);
            
            return new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.NotFound
            };
        }
    }

    /// <summary>
    /// Http リクエスト送信
    /// </summary>
    /// <param name="request">HTTPリクエスト送信メッセージ</param>
    /// <param name="option">情報を完了したとみなすかどうか</param>
    /// <param name="token">キャンセルトークン</param>
    /// <returns>送信結果返却メッセージ</returns>
    private async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, HttpCompletionOption option, CancellationToken token)
    {
        // Both catch clauses below rethrow only when token is cancelled. Any other exception,
        // including a cancellation not caused by token, is logged and becomes a 404 response.
        try
        {
            return await Client.SendAsync(request, option, token);
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // キャンセルは呼び出し元へ伝播させる（ラップしない）
            throw;
        }
        catch (TaskCanceledException) when (token.IsCancellationRequested)
        {
            // キャンセルは呼び出し元へ伝播させる（ラップしない）
            throw;
        }
        catch (Exception ex)
        {
            // RequestUri may be null, and the null-conditional keeps the logging call from
            // throwing inside the catch.
            Logger.Error(ex, request.RequestUri?.ToString());
            
            return new HttpResponseMessage
            {
                StatusCode = HttpStatusCode.NotFound
            };
        }
    }

    /// <summary>
    /// HTTPメソッド種別
    /// </summary>
    private enum HttpType
    {
        GET,
        
        POST,
        
        DELETE,
    }

    /// <summary>
    /// HTTP通信結果クラス
    /// </summary>
    public class FetchResult : IDisposable
    {
        /// <summary>
        /// _sslPolicyErrorsフィールド
        /// </summary>
        private readonly SslPolicyErrors _sslPolicyErrors;
        
        /// <summary>
        /// IDelegateHttpResponseMessageフィールド
        /// </summary>
        private readonly IDelegateHttpResponseMessage _response;

        /// <summary>
        /// 破棄済みかどうか
        /// </summary>
        private bool _disposed = false;
        
        /// <summary>
        /// FetchResult生成
        /// </summary>
        /// <param name="response">IDelegateHttpResponseMessage</param>
        /// <param name="sslPolicyErrors">SslPolicyErrors</param>
        public FetchResult(IDelegateHttpResponseMessage response, SslPolicyErrors sslPolicyErrors)
        {
            // Every property below reads from this response, so a FetchResult is only as valid as
            // the response it wraps.
            this._response = response;
            this._sslPolicyErrors = sslPolicyErrors;
        }
        
        /// <summary>
        /// HTTP通信成功/失敗プロパティ
        /// </summary>
        public bool IsSuccess => _response.IsSuccessStatusCode;
        
        /// <summary>
        /// HTTPステータスコード返却プロパティ
        /// </summary>
        public HttpStatusCode StatusCode => _response.StatusCode;

        /// <summary>
        /// ソケットエラーが接続リセットかどうか
        /// </summary>
        public bool IsSocketErrorConnectionReset => _response.SocketError == SocketError.ConnectionReset;

        /// <summary>
        /// SSL警告プロパティ
        /// </summary>
        public SslPolicyErrors SslPolicyErrors => this._sslPolicyErrors;
        
        /// <summary>
        /// タイムアウトしたかどうかプロパティ
        /// </summary>
        public bool IsTimeout => _response.IsTimeout;

        /// <summary>
        /// IDelegateHttpResponseMessageを破棄
        /// </summary>
        public void Dispose()
        {
            // A second Dispose call returns here, so disposing more than once is harmless.
            if (_disposed)
                return;

            // The response is disposed only if it implements IDisposable;
            // HttpResponseMessageDelegater does, and disposes the HttpResponseMessage it holds.
            if (_response is IDisposable disposable)
            {
                disposable.Dispose();
            }

            // The flag is set only after disposal completes, so if Dispose throws, a later call
            // tries again.
            _disposed = true;
        }
        
        #region Get

        /// <summary>
        /// コンテンツのストリームを返却する
        /// </summary>
        /// <returns>コンテンツのストリーム</returns>
        public Task<Stream> GetStream() => _response.ReadAsStreamAsync();
        
        /// <summary>
        /// コンテンツの文字列を返却する
        /// </summary>
        /// <returns>コンテンツの文字列</returns>
        public Task<string> GetString() => _response.ReadAsStringAsync();

        /// <summary>
        /// ヘッダ情報を返却する
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>ヘッダ情報</returns>
        public IEnumerable<string> GetHeaders(string key)
        {
            try
            {
                // GetValues throws for a header that is absent. The lowercasing in Select runs
                // only when the caller enumerates the result, so it happens outside this try.
                return _response.Headers.GetValues(key).Select(v => v.ToLower());
            }
            catch (Exception ex)
            {
                Logger.Error(ex, key);
            }
            
            // On failure the result is a one-element list holding "dummy", not an empty one, so a
            // missing header still yields one value that matches no real lowercase header value.
            return new List<string>(){"dummy"};
        }
        #endregion
        
    }
}
