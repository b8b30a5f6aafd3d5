// 更新与日志服务器的替身（stand-in）：在 127.0.0.1:8015 上提供一个文件夹。
// 版本请求（POST .../try/version.fuck）和 GET 都回答那个路径的文件，没有时 404；/logs?... 打印出来，回答 200。
// 游戏里固定的服务器地址由 http_proxy=http://127.0.0.1:8015 指到这里。
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class UpdateServer
{
    public static WebApplication Start(string folder)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        app.Urls.Add("http://127.0.0.1:8015");
        app.Run(async context =>
        {
            HttpRequest request = context.Request;
            if (request.Path == "/logs")
            {
                Console.WriteLine("log opcode={0} device={1} step={2} channelId={3}",
                    request.Query["opcode"], request.Query["device"], request.Query["step"], request.Query["channelId"]);
                return;
            }
            string file = Path.Combine(folder, request.Path.Value.TrimStart('/'));
            if (!File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentLength = new FileInfo(file).Length;
            await context.Response.SendFileAsync(file);
        });
        app.StartAsync().Wait();
        return app;
    }

    /** dotnet run --project stubs/Server -- 文件夹 */
    public static void Main(string[] args)
    {
        Start(Path.GetFullPath(args[0])).WaitForShutdown();
    }
}
