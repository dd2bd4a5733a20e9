/*
 * End-to-end test of ZEDUpdateManager. It serves update files from a temp folder over a local
 * HttpListener and writes an info XML that marks one program file and one data file YES and one of
 * each NO. It then runs the built ZEDUpdateManager.exe under mono with that XML as argument, after
 * replacing the config's update URL with the local one and pointing XDG_CONFIG_HOME at a scratch
 * folder. It waits for the YES files to appear, checks their contents and that no NO file was
 * installed, and kills the updater in every case.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace Tests
{
    public class UpdateManagerTests
    {
        [Fact]
        public void AnUpdateRunInstallsTheFilesMarkedYes()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string served = Path.Combine(root, "server"), app = Path.Combine(root, "app"), config = Path.Combine(root, "config");
            Directory.CreateDirectory(Path.Combine(served, "program"));
            Directory.CreateDirectory(Path.Combine(served, "database"));
            Directory.CreateDirectory(app);
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(served, "program", "new.dll"), "program yes");
            File.WriteAllText(Path.Combine(served, "program", "old.dll"), "program no");
            File.WriteAllText(Path.Combine(served, "database", "new.sdf"), "data yes");
            File.WriteAllText(Path.Combine(served, "database", "old.sdf"), "data no");
            string info = Path.Combine(root, "ZEDUpdateInfo.xml");
            // Each Size equals the byte length of the served text; for example, program yes has 11
            // characters and data no has 7.
            File.WriteAllText(info, "<ZEDUpdateInfo><FilesToCheck>" +
                "<Program><File Path=\"new.dll\" Size=\"11\" Update=\"YES\"/><File Path=\"old.dll\" Size=\"10\" Update=\"NO\"/></Program>" +
                "<Data><File Path=\"new.sdf\" Size=\"8\" Update=\"YES\"/><File Path=\"old.sdf\" Size=\"7\" Update=\"NO\"/></Data>" +
                "</FilesToCheck></ZEDUpdateInfo>");

            // The path /zed/updatefiles/ matches the prefix in the URL that replaces the config's
            // address, so the updater's requests reach this listener.
            string url = "http://127.0.0.1:" + ServiceAccessTests.FreePort() + "/zed/updatefiles/";
            var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    // The rest of the URL path, such as program/new.dll, is taken relative to the
                    // served folder; a file that is not there gives 404.
                    string file = Path.Combine(served, context.Request.Url.AbsolutePath.Substring("/zed/updatefiles/".Length));
                    if (File.Exists(file))
                    {
                        byte[] bytes = File.ReadAllBytes(file);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();

            // With a base directory like tests/bin/Debug/<framework>/, this yields Debug, and the
            // updater's build is looked up under the same configuration.
            string configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
            // Four levels up from bin/<configuration>/<framework>/ of the test project is the
            // folder that holds ZEDUpdateManager.
            string build = Path.Combine(AppContext.BaseDirectory, "../../../../ZEDUpdateManager/bin", configuration, "net48");
            File.Copy(Path.Combine(build, "ZEDUpdateManager.exe"), Path.Combine(app, "ZEDUpdateManager.exe"));
            File.WriteAllText(Path.Combine(app, "ZEDUpdateManager.exe.config"),
                File.ReadAllText(Path.Combine(build, "ZEDUpdateManager.exe.config")).Replace("http://www.updateserver.example/zed/updatefiles/", url));

            var start = new ProcessStartInfo("mono", "ZEDUpdateManager.exe \"" + info + "\"") { WorkingDirectory = app };
            // Under mono, the per-user application data folder follows XDG_CONFIG_HOME, so config
            // is where the test expects ZED_Erfassungshilfe.
            start.Environment["XDG_CONFIG_HOME"] = config;
            Process updater = Process.Start(start);
            try
            {
                string programFile = Path.Combine(app, "new.dll"), dataFile = Path.Combine(config, "ZED_Erfassungshilfe", "new.sdf");
                // Waits up to about 60 seconds (300 tries of 200 ms) for both files; if they never
                // appear, ReadAllText below throws. The extra 500 ms lets writes finish before
                // contents and absent NO files are checked.
                for (int tries = 0; tries < 300 && !(File.Exists(programFile) && File.Exists(dataFile)); tries++) Thread.Sleep(200);
                Thread.Sleep(500);
                Assert.Equal("program yes", File.ReadAllText(programFile));
                Assert.Equal("data yes", File.ReadAllText(dataFile));
                Assert.False(File.Exists(Path.Combine(app, "old.dll")) || File.Exists(Path.Combine(config, "ZED_Erfassungshilfe", "old.sdf")));
            }
            finally
            {
                // The updater runs a form and does not exit on its own, so it is killed whether or
                // not the asserts pass.
                updater.Kill();
            }
        }
    }
}
