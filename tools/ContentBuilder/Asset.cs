using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ContentBuilder
{
    /// <summary>
    /// One line of the asset list: its kind, its name as the running code asks for it, and the kind's arguments.
    /// Tokens are separated by blanks; a token with blanks in it is written in double quotes.
    /// </summary>
    public sealed class Asset
    {
        private static readonly Regex Token = new Regex("\"([^\"]*)\"|(\\S+)");

        public Asset(string kind, string name, IReadOnlyList<string> arguments, string location)
        {
            Kind = kind;
            Name = name;
            Arguments = arguments;
            Location = location;
        }

        public string Kind { get; }

        public string Name { get; }

        public IReadOnlyList<string> Arguments { get; }

        /// <summary>"file(line)", as compilers name a place in a source.</summary>
        public string Location { get; }

        /// <summary>Reads the list: blank lines and lines starting with '#' are skipped.</summary>
        public static List<Asset> ReadList(string listFile)
        {
            var assets = new List<Asset>();
            var lines = File.ReadAllLines(listFile);
            for (var index = 0; index < lines.Length; index++)
            {
                var line = lines[index].Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }

                var tokens = new List<string>();
                foreach (Match match in Token.Matches(line))
                {
                    tokens.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
                }

                var location = $"{listFile}({index + 1})";
                if (tokens.Count < 2 || tokens[1].Length == 0)
                {
                    throw new FormatException($"{location}: error: a line needs a kind and a name");
                }

                assets.Add(new Asset(tokens[0], tokens[1], tokens.GetRange(2, tokens.Count - 2), location));
            }

            return assets;
        }

        /// <summary>Reads the argument at <paramref name="index"/> as a size "&lt;width&gt;x&lt;height&gt;".</summary>
        public (int Width, int Height) GetSize(int index)
        {
            var parts = index < Arguments.Count ? Arguments[index].Split('@')[0].Split('x') : Array.Empty<string>();
            if (parts.Length != 2 || !int.TryParse(parts[0], out var width) || !int.TryParse(parts[1], out var height)
                || width <= 0 || height <= 0)
            {
                throw Error("a size <width>x<height> is expected");
            }

            return (width, height);
        }

        /// <summary>Reads the origin "@&lt;x&gt;,&lt;y&gt;" written after the size or state at <paramref name="index"/>; (0, 0) when none is.</summary>
        public (int X, int Y) GetOrigin(int index)
        {
            var parts = Arguments[index].Split('@');
            if (parts.Length == 1)
            {
                return (0, 0);
            }

            var coordinates = parts[1].Split(',');
            if (parts.Length != 2 || coordinates.Length != 2 || !int.TryParse(coordinates[0], out var x) || !int.TryParse(coordinates[1], out var y))
            {
                throw Error($"'{Arguments[index]}': an origin @<x>,<y> is expected after '@'");
            }

            return (x, y);
        }

        public FormatException Error(string message)
        {
            return new FormatException($"{Location}: error: {Kind} {Name}: {message}");
        }
    }
}
