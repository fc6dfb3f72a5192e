using System;
using System.Diagnostics;
using System.IO;

namespace Tests.Start
{
    /// <summary>
    /// Runs the built game in a process of its own (one graphics device per process) as its user starts it, from a
    /// copy of 001's output folder with its built content, and with its saves under a new temporary XDG_DATA_HOME and no console input.
    /// </summary>
    internal static class GameProcess
    {
        public static (int ExitCode, string Output) Run(string missingAsset, params string[] args) => Run(missingAsset, null, args);

        /// <summary>Runs the game; <paramref name="whileRunning"/> acts on it from the test's thread until the game exits.</summary>
        public static (int ExitCode, string Output) Run(string missingAsset, Action whileRunning, string[] args)
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "FarmFrenzy2.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }

            string configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            string built = Path.Combine(root, "001_DalvetraFarmFrenzy2", "bin", configuration, "net10.0");
            string folder = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(folder, Path.GetRelativePath(built, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            if (missingAsset != null)
            {
                File.Delete(Path.Combine(folder, "Content", missingAsset));
            }

            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            start.ArgumentList.Add(Path.Combine(folder, "Dalvetra.FarmFrenzy2.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }

            start.Environment["ALSOFT_DRIVERS"] = "null,";
            start.Environment["XDG_DATA_HOME"] = Directory.CreateTempSubdirectory().FullName;
            try
            {
                using var process = Process.Start(start);
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                whileRunning?.Invoke();
                if (!process.WaitForExit(TimeSpan.FromMinutes(2)))
                {
                    process.Kill(true);
                    throw new TimeoutException("The game did not exit by itself:\n" + output.Result + error.Result);
                }

                process.WaitForExit();
                return (process.ExitCode, output.Result + error.Result);
            }
            finally
            {
                Directory.Delete(folder, true);
                Directory.Delete(start.Environment["XDG_DATA_HOME"], true);
            }
        }
    }
}
