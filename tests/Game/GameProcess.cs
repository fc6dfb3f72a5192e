using System;
using System.Diagnostics;
using System.IO;

namespace Tests.Start
{
    /// <summary>
    /// Runs the built game in a process of its own (one graphics device per process), from 001's output folder,
    /// where its content is built, with its saves under a new temporary XDG_DATA_HOME.
    /// </summary>
    internal static class GameProcess
    {
        public static (int ExitCode, string Output) Run(params string[] args)
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "FarmFrenzy2.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }

            string configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add(Path.Combine(root, "001_DalvetraFarmFrenzy2", "bin", configuration, "net10.0", "Dalvetra.FarmFrenzy2.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }

            start.Environment["ALSOFT_DRIVERS"] = "null";
            start.Environment["XDG_DATA_HOME"] = Directory.CreateTempSubdirectory().FullName;
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(TimeSpan.FromMinutes(2)))
            {
                process.Kill(true);
                throw new TimeoutException("The game did not exit by itself:\n" + output.Result + error.Result);
            }

            return (process.ExitCode, output.Result + error.Result);
        }
    }
}
