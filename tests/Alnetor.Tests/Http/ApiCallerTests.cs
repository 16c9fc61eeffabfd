/*
 * Runs ApiCaller against an HttpListener on a loopback port. The constructor picks a free port,
 * starts the listener with Serve looping in the background, and points the caller at that base
 * URL. Each test builds call arguments with HttpCallArgsBuilder, awaits CallApi, and checks the
 * status, exception and raw body of the response. xUnit makes a new instance for each test, so
 * each test has its own listener, closed in Dispose.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using RENNOTIA.Mobile.HttpLib.ErrorHandling.Exceptions;
using RENNOTIA.Mobile.HttpLib.Helpers;
using Xunit;

namespace Alnetor.Tests.Http
{
    public class Dto
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// The same converter serializes payloads inside ApiCaller and, when passed to GetObject, reads
    /// response bodies back.
    /// </summary>
    class NewtonsoftConverter : IJsonConverter
    {
        public string Serialize(object obj) => JsonConvert.SerializeObject(obj);
        public T Deserialize<T>(string json) where T : class, new() => JsonConvert.DeserializeObject<T>(json);
    }

    // A listener on 127.0.0.1: "echo" answers the query or the posted body, "status/N" answers N, "empty" answers nothing.
    public class ApiCallerTests : System.IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly ApiCaller _caller;

        public ApiCallerTests()
        {
            // Port 0 lets the system choose a free port, and the probe is stopped so the listener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var baseUrl = $"http://127.0.0.1:{port}/";
            // HttpListener needs its prefixes to end in '/'.
            _listener.Prefixes.Add(baseUrl);
            _listener.Start();
            _ = Task.Run(Serve);
            _caller = new ApiCaller(baseUrl, new NewtonsoftConverter());
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // Once Dispose closes the listener, GetContextAsync throws; returning here ends
                // the loop instead of leaving the background task faulted.
                try { ctx = await _listener.GetContextAsync(); } catch { return; }
                // "/status/404" becomes "status/404", and Substring(7) then skips "status/" to set
                // the status 404.
                var path = ctx.Request.Url.AbsolutePath.Trim('/');
                string body = "";
                // A POST to echo sends the posted body back unchanged, so the Post test reads its
                // own payload. A GET to echo joins the query's name and the token header with '|'.
                if (path == "echo" && ctx.Request.HttpMethod == "POST")
                    body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                else if (path == "echo")
                    body = JsonConvert.SerializeObject(new Dto { Name = ctx.Request.QueryString["name"] + "|" + ctx.Request.Headers["x-access-token"] });
                else if (path.StartsWith("status/"))
                    ctx.Response.StatusCode = int.Parse(path.Substring(7));
                // Every other path answers with an empty body, and with status 200 unless it is
                // status/N.
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();

        [Fact]
        public async Task Get_by_query_string_returns_the_body()
        {
            // The query string is passed with its leading '?'. Getting "ann|t1" back shows that
            // both the query and the header reached the listener.
            var args = new HttpCallArgsBuilder(endpoint: "echo", callType: HttpCallType.GetByQueryString)
                .SetQueryParams("?name=ann").AddHeader("x-access-token", "t1").Build();

            var response = await _caller.CallApi<Dto>(args);

            Assert.True(response.IsSuccessStatus);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Null(response.RequestException);
            Assert.Equal("ann|t1", response.GetObject(new NewtonsoftConverter()).Name);
        }

        [Fact]
        public async Task Post_sends_the_payload_as_json()
        {
            var args = new HttpCallArgsBuilder("echo", HttpCallType.Post).SetPayload(new Dto { Name = "bo", Count = 3 }).Build();

            var dto = (await _caller.CallApi<Dto>(args)).GetObject(new NewtonsoftConverter());

            Assert.Equal("bo", dto.Name);
            Assert.Equal(3, dto.Count);
        }

        [Theory]
        [InlineData(404, typeof(HttpResponse400Exception))]
        [InlineData(500, typeof(HttpResponse500Exception))]
        public async Task Error_status_gives_a_failed_response(int status, System.Type exception)
        {
            // The expected exception follows the status class: 404 gives the 400 exception and 500
            // the 500 one. In both cases no raw body is kept.
            var response = await _caller.CallApi<Dto>(new HttpCallArgsBuilder("status/" + status, HttpCallType.GET).Build());

            Assert.False(response.IsSuccessStatus);
            Assert.IsType(exception, response.RequestException);
            Assert.Null(response.RawResponse);
        }

        [Fact]
        public async Task Empty_body_fails_unless_empty_data_handling_is_off()
        {
            // The same empty 200 reply fails by default. With DisableEmptyDataErrorHandling it
            // succeeds, keeping "" as the raw body and giving a null object.
            var failed = await _caller.CallApi<Dto>(new HttpCallArgsBuilder("empty", HttpCallType.Get).Build());
            var allowed = await _caller.CallApi<Dto>(new HttpCallArgsBuilder("empty", HttpCallType.Get)
                .SetErrorFilterFlags(ErrorFilterFlags.DisableEmptyDataErrorHandling).Build());

            Assert.False(failed.IsSuccessStatus);
            Assert.NotNull(failed.RequestException);
            Assert.True(allowed.IsSuccessStatus);
            Assert.Equal("", allowed.RawResponse);
            Assert.Null(allowed.GetObject(new NewtonsoftConverter()));
        }
    }
}
