/*
 * Wraps HttpClient behind IDelegateHttpClient so that every delegater built with the same
 * connection arguments reuses one process-wide client and its socket pool. Each constructor first
 * turns its arguments into a string key. It then asks the shared cache for the client under that
 * key, and a SocketsHttpHandler is built only the first time that key is seen. The request methods
 * forward to that client, and Timeout changes the shared client, so it affects every delegater
 * holding the same key. The two overloads taking a MAC address also install a certificate callback
 * that records the last validation result per key, readable through SslPolicyErrors.
 */
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Collections.Concurrent;

namespace RoleSettingApp.Models;

/// <summary>
/// HttpClientデリゲータ（静的インスタンス共有版）
/// 
/// 最適化ポイント:
/// - HttpClientを静的に共有してSocket消費を大幅削減
/// - ConnectionLifetimeで定期的にソケットを再生成
/// - 認証情報に基づいて適切なHttpClientインスタンスを選択
/// </summary>
public class HttpClientDelegater : IDelegateHttpClient
{
    // 静的に共有されるHttpClientインスタンス（認証パターン別）
    private static readonly ConcurrentDictionary<string, System.Lazy<System.Net.Http.HttpClient>> ClientCache = new();
    /// <summary>
    /// Keeps the last certificate validation result for each client key, so a delegater created
    /// after the handshake that produced it can still read it.
    /// </summary>
    private static readonly ConcurrentDictionary<string, SslPolicyErrors> SslPolicyErrorsCache = new();
    
    // SslPolicyErrorsの既定値
    private SslPolicyErrors _sslPolicyErrors;

    // デフォルトの最大接続数（1サーバーあたり）- 同じサーバーへの連続アクセスで接続プールを活用
    private const int DefaultMaxConnectionsPerServer = 5;
    
    // 現在使用中のクライアントキー
    private readonly string _clientKey;
    /// <summary>
    /// Shared with every other delegater that built the same key, so a change made through one
    /// instance, such as its timeout, shows in all of them.
    /// </summary>
    private readonly System.Net.Http.HttpClient _clientEntity;
    
    /// <summary>
    /// ユーザー名・パスワード認証ありのクライアント生成
    /// </summary>
    public HttpClientDelegater(string macAddress, string userName, string password, ConnectionIpType ipType, bool isLong)
    {
        // The key must be set before CreateClient runs, because every CreateClient overload looks
        // up the cache by _clientKey rather than by its own arguments.
        _clientKey = CreateClientKey(macAddress, userName, password, ipType, isLong);
        _clientEntity = CreateClient(macAddress, userName, password, ipType, isLong);
    }

    /// <summary>
    /// デフォルトクライアント生成
    /// </summary>
    public HttpClientDelegater(string macAddress, ConnectionIpType ipType, bool isLong)
    {
        // The key joins the three values with colons, e.g. with isLong false it ends in ":False",
        // so short and long clients to one device get separate entries.
        _clientKey = CreateClientKey(macAddress, ipType, isLong);
        _clientEntity = CreateClient(macAddress, ipType, isLong);
    }

    /// <summary>
    /// ユーザー名・パスワード認証のみのクライアント生成
    /// </summary>
    public HttpClientDelegater(string userName, string password)
    {
        // The key is "userName:password", so two delegaters with the same pair share one client
        // whatever hosts they call.
        _clientKey = CreateClientKey(userName, password);
        _clientEntity = CreateClient(userName, password);
    }

    /// <summary>
    /// カスタムクライアント生成
    /// </summary>
    public HttpClientDelegater()
    {
        // Every instance built this way shares the single "default" entry.
        _clientKey = CreateClientKey();
        _clientEntity = CreateClient();
    }

    /// <summary>
    /// HTTP通信タイムアウト即期
    /// </summary>
    public TimeSpan Timeout
    {
        // Until a delegater with this key sets it, the shared client reports HttpClient's own
        // default of 100 seconds.
        get => this._clientEntity.Timeout;
        // The client is shared by every delegater with the same key, and one that has sent a
        // request refuses any change, so the value it already has is not set again.
        set { if (this._clientEntity.Timeout != value) this._clientEntity.Timeout = value; }
    }

    /// <summary>
    /// SslPolicyErrorsプロパティデータ出力
    /// 同じ認証情報のクライアントは同じSslPolicyErrorsを共有
    /// </summary>
    public SslPolicyErrors SslPolicyErrors
    {
        get
        {
            // Falls back to this instance's field only while nothing is stored for the key; that
            // field starts at None, the enum's zero value.
            return SslPolicyErrorsCache.TryGetValue(_clientKey, out var errors) ? errors : this._sslPolicyErrors;
        }
        set
        {
            this._sslPolicyErrors = value;
            // The cache entry is overwritten, so for one key the last write from any instance or
            // callback wins.
            SslPolicyErrorsCache[_clientKey] = value;
        }
    }

    /// <summary>
    /// HTTPのGETメソッドを非同期で実行
    /// </summary>
    /// <param name="url">URL</param>
    /// <returns>コンテンツ</returns>
    public Task<HttpResponseMessage> GetAsync(string url) => this._clientEntity.GetAsync(url);

    /// <summary>
    /// HTTPのGETメソッドを非同期で実行
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="token">キャンセルトークン</param>
    /// <returns>コンテンツ</returns>
    public Task<HttpResponseMessage> GetAsync(string url, CancellationToken token) => this._clientEntity.GetAsync(url, token);

    /// <summary>
    /// HTTPのPOSTメソッドを非同期で実行
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="content">送信コンテンツ</param>
    /// <returns>コンテンツ</returns>
    public Task<HttpResponseMessage> PostAsync(string url, HttpContent content) => this._clientEntity.PostAsync(url, content);

    /// <summary>
    /// HTTPのDELETEメソッドを非同期で実行
    /// </summary>
    /// <param name="url">URL</param>
    /// <returns>コンテンツ</returns>
    public Task<HttpResponseMessage> DeleteAsync(string url) => this._clientEntity.DeleteAsync(url);
    
    /// <summary>
    /// HTTPメソッドを非同期で実行
    /// </summary>
    /// <param name="request">HTTPリクエスト送信メッセージエンティティ</param>
    /// <param name="option">情報を完了したとみなすかどうか</param>
    /// <param name="token">キャンセルトークン</param>
    /// <returns>HTTPレスポンス受信メッセージエンティティ</returns>
    public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption option, CancellationToken token) => this._clientEntity.SendAsync(request, option, token);
    
    /// <summary>
    /// デフォルトのクライアントキーを生成
    /// </summary>
    /// <returns>クライアントキー</returns>
    private static string CreateClientKey() => "default";
    
    /// <summary>
    /// ユーザー名・パスワード認証のみのクライアントキーを生成
    /// </summary>
    /// <param name="userName">認証ユーザー名</param>
    /// <param name="password">認証パスワード</param>
    /// <returns>クライアントキー</returns>
    private static string CreateClientKey(string userName, string password)
        => $"{userName}:{password}";
    
    /// <summary>
    /// デフォルトクライアントのクライアントキーを生成
    /// </summary>
    /// <param name="macAddress">MACアドレス</param>
    /// <param name="ipType">IPアドレスのタイプ</param>
    /// <param name="isLong">ロングかどうか</param>
    /// <returns>クライアントキー</returns>
    private static string CreateClientKey(string macAddress, ConnectionIpType ipType, bool isLong)
        => $"{macAddress}:{ipType}:{isLong}";
    
    /// <summary>
    /// ユーザー名・パスワード認証ありのクライアントキー生成
    /// </summary>
    /// <param name="macAddress">MACアドレス</param>
    /// <param name="userName">認証ユーザー名</param>
    /// <param name="password">認証パスワード</param>
    /// <param name="ipType">IPアドレスのタイプ</param>
    /// <param name="isLong">ロングかどうか</param>
    /// <returns>クライアントキー</returns>
    private static string CreateClientKey(string macAddress, string userName, string password, ConnectionIpType ipType, bool isLong)
        => $"{macAddress}:{userName}:{password}:{ipType}:{isLong}";
    
    /// <summary>
    /// キャッシュからクライアントを取得またはスレッドセーフに生成
    /// </summary>
    private static System.Net.Http.HttpClient GetOrCreateClient(string clientKey, Func<System.Net.Http.HttpClient> factory)
        => ClientCache.GetOrAdd(clientKey, _ => new System.Lazy<System.Net.Http.HttpClient>(factory, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication)).Value;
    
    /// <summary>
    /// デフォルトのHttpClient生成（認証なし）
    /// キャッシュから取得またはスレッドセーフに生成
    /// </summary>
    private System.Net.Http.HttpClient CreateClient()
    {
        // GetOrAdd wraps the factory in a Lazy, so even if two threads race on a new key, only the
        // stored Lazy is evaluated and the factory runs once; otherwise the cached client is
        // returned and the lambda is dropped.
        return GetOrCreateClient(_clientKey, () =>
        {
            // A connection idle for 2 minutes is closed, and a busy one opened at minute 0 is not
            // reused after minute 15. With at most 5 connections per server, a sixth concurrent
            // request waits for a free one. Redirect responses are returned to the caller as they
            // are.
            var client = new System.Net.Http.HttpClient(new SocketsHttpHandler
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(15),
                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                PreAuthenticate = true,
                MaxConnectionsPerServer = DefaultMaxConnectionsPerServer,
                AllowAutoRedirect = false
            });
            // Runs only inside the factory, so the header is added once per shared client and not
            // once per delegater.
            SetDefaultHeaders(client);
            return client;
        });
    }
    
    /// <summary>
    /// ユーザー名・パスワード認証ありのHttpClient生成
    /// キャッシュから取得またはスレッドセーフに生成
    /// </summary>
    private System.Net.Http.HttpClient CreateClient(string userName, string password)
    {
        return GetOrCreateClient(_clientKey, () =>
        {
            // The credentials are fixed when the client is first built for this key; because the
            // key contains the same user name and password, a different pair always gets its own
            // client.
            var client = new System.Net.Http.HttpClient(new SocketsHttpHandler
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(15),
                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                Credentials = new NetworkCredential(userName, password),
                PreAuthenticate = true,
                MaxConnectionsPerServer = DefaultMaxConnectionsPerServer,
                AllowAutoRedirect = false
            });
            SetDefaultHeaders(client);
            return client;
        });
    }

    /// <summary>
    /// SslOptionsのRemoteCertificateValidationCallback内で証明書の検証結果をSslPolicyErrorsへ代入する
    /// デフォルトのHttpClient生成
    /// A certificate with any error is refused; the errors are still recorded.
    /// </summary>
    private System.Net.Http.HttpClient CreateClient(string macAddress, ConnectionIpType ipType, bool isLong)
    {
        // macAddress, ipType and isLong are not used by the handler itself; they only make this
        // client's key different from the others.
        return GetOrCreateClient(_clientKey, () =>
        {
            var client = new System.Net.Http.HttpClient(new SocketsHttpHandler
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(15),
                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                PreAuthenticate = true,
                MaxConnectionsPerServer = DefaultMaxConnectionsPerServer,
                AllowAutoRedirect = false,
                Credentials = CredentialCache.DefaultCredentials, // デフォルトの資格情報を常に設定
                SslOptions =
                {
                    RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
                    {
                        // The callback writes through the delegater that first built the client,
                        // which stores the result in the cache under the shared key. It runs when
                        // a new TLS connection is set up, not on each request over a pooled one.
                        SslPolicyErrors = errors;
                        // SslPolicyErrors.None here names the enum member, not the property;
                        // returning false aborts the handshake and the request fails with an
                        // exception.
                        return errors == SslPolicyErrors.None;
                    }
                }
            });
            SetDefaultHeaders(client);
            return client;
        });
    }
    
    /// <summary>
    /// ユーザー名・パスワード認証ありのHttpClient生成
    /// SslPolicy対応
    /// A certificate with any error is refused, so the credentials are never sent to it.
    /// </summary>
    private System.Net.Http.HttpClient CreateClient(string macAddress, string userName, string password, ConnectionIpType ipType, bool isLong)
    {
        // Same as the overload without credentials, but the handler carries the given user name
        // and password instead of the default credentials.
        return GetOrCreateClient(_clientKey, () =>
        {
            var client = new System.Net.Http.HttpClient(new SocketsHttpHandler
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(15),
                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                Credentials = new NetworkCredential(userName, password),
                PreAuthenticate = true,
                MaxConnectionsPerServer = DefaultMaxConnectionsPerServer,
                AllowAutoRedirect = false,
                SslOptions =
                {
                    RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
                    {
                        // Records the result for the key even when the certificate is refused, so
                        // callers can inspect why the request failed.
                        SslPolicyErrors = errors;
                        return errors == SslPolicyErrors.None;
                    }
                }
            });
            SetDefaultHeaders(client);
            return client;
        });
    }
    
    /// <summary>
    /// HttpClientのデフォルトヘッダーを設定（重複チェック付き）
    /// </summary>
    private void SetDefaultHeaders(System.Net.Http.HttpClient client)
    {
        // DefaultRequestHeaders.Add on an existing name adds a second value rather than replacing
        // it, so the check avoids sending "2.0, 2.0".
        if (!client.DefaultRequestHeaders.Contains("API-Version"))
            client.DefaultRequestHeaders.Add("API-Version", "2.0");
    }
}
