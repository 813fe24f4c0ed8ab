/*
 * Runs the example host as a separate mono process in a temporary folder, then checks its exit
 * code, its output streams and the proxy DLL it leaves behind. Setup copies the host, the plug-in
 * assembly and, if asked, the template from the test's base directory. Run starts the host and
 * collects what it printed, and Dispose removes the folder. Tests that need an existing proxy call
 * Run once to build it, then change the template or the file times and run again.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The static constructor runs once per process, so each case starts the example host with mono
// in a fresh folder holding the host, the plug-in's assembly and, when asked, the template.
public class ProxyBuildTests : IDisposable
{
    /// <summary>
    /// This is the text the plug-in prints after each method name; the rebuild test swaps its last
    /// token for the version it expects.
    /// </summary>
    private const string Tokens = "RStO12_Tafel_3_Zeile_1_V2020_1 e8dc00f3afb34775999fa7d97b21e799 13.0.1361.0";
    /// <summary>
    /// xUnit creates a new instance for each test, so every case gets its own folder.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private string Template => Path.Combine(dir, "ProxyDllTemplate.tpl");
    private string Dll => Path.Combine(dir, "e8dc00f3afb34775999fa7d97b21e799_Proxy.dll");

    public void Dispose() => Directory.Delete(dir, true);

    private void Setup(bool withTemplate)
    {
        Directory.CreateDirectory(dir);
        foreach (string file in new[] { "ExampleHost.exe", "Subassembly.dll", "ProxyDllTemplate.tpl" })
            if (withTemplate || file != "ProxyDllTemplate.tpl")
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
    }

    private (int exit, string stdout, string stderr) Run()
    {
        var start = new ProcessStartInfo("mono", "ExampleHost.exe Subassembly.dll")
        {
            WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        };
        using (Process host = Process.Start(start))
        {
            // Standard error is read asynchronously while standard output is read to its end, so
            // neither pipe can fill up and block the host.
            var stderr = host.StandardError.ReadToEndAsync();
            string stdout = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return (host.ExitCode, stdout, stderr.Result);
        }
    }

    [Fact]
    public void EachJobAnswersFromTheBuiltProxy()
    {
        Setup(true);
        var run = Run();
        Assert.Equal(0, run.exit);
        Assert.Contains("GetLogicalNames: " + Tokens, run.stdout);
        Assert.Contains("GetInputParameters: " + Tokens, run.stdout);
        Assert.Contains("GetOutputParameters: " + Tokens, run.stdout);
        Assert.Contains("Draw: " + Tokens, run.stdout);
        Assert.True(File.Exists(Dll));
    }

    [Theory]
    [InlineData(true, "changed")]
    [InlineData(false, "13.0.1361.0")]
    public void TemplateNewerThanDllRebuildsIt_EqualTimeKeepsIt(bool templateNewer, string version)
    {
        Setup(true);
        Run();
        // A proxy rebuilt from this edited template prints "changed" in place of the version
        // token, so the output shows whether a rebuild happened.
        File.WriteAllText(Template, File.ReadAllText(Template).Replace("%Version_Proxy%", "changed"));
        var time = new DateTime(2020, 1, 1);
        File.SetLastWriteTime(Dll, time);
        // If the template is one second newer than the DLL, a rebuild is expected; with equal
        // timestamps the existing DLL is kept and still prints the original version.
        File.SetLastWriteTime(Template, templateNewer ? time.AddSeconds(1) : time);
        Assert.Contains("Draw: " + Tokens.Replace("13.0.1361.0", version), Run().stdout);
    }

    [Fact]
    public void TemplateMissingWithDllLoadsTheExistingDll()
    {
        Setup(true);
        Run();
        File.Delete(Template);
        var run = Run();
        Assert.Equal(0, run.exit);
        Assert.Contains("Draw: " + Tokens, run.stdout);
    }

    [Fact]
    public void TemplateAndDllMissingFailsTheTypeInitializer()
    {
        // No template and no DLL are present, so the host's type initializer fails and the error
        // names the missing template.
        Setup(false);
        var run = Run();
        Assert.NotEqual(0, run.exit);
        Assert.Contains("TypeInitializationException", run.stderr);
        Assert.Contains("FileNotFoundException", run.stderr);
        Assert.Contains("ProxyDllTemplate.tpl", run.stderr);
    }

    [Fact]
    public void TemplateThatDoesNotCompileReportsTheCompilerError()
    {
        Setup(true);
        // The host's stderr must carry the compiler's own error code.
        File.WriteAllText(Template, "class {");
        var run = Run();
        Assert.NotEqual(0, run.exit);
        Assert.Contains("TypeInitializationException", run.stderr);
        Assert.Contains("Failed to compile assembly from source!", run.stderr);
        Assert.Contains("error CS1001", run.stderr);
    }
}
