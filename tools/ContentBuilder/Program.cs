using System;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the placeholder content of the game: <c>ContentBuilder &lt;list file&gt; &lt;output dir&gt;</c> reads the
    /// list (see 001_DalvetraFarmFrenzy2/Content/assets.txt) and writes &lt;output dir&gt;/Content/&lt;name&gt;.xnb.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ContentBuilder <list file> <output dir>");
                return 2;
            }

            try
            {
                var written = Builder.Build(args[0], args[1], Console.Out);
                Console.WriteLine("ContentBuilder: {0} assets written to {1}", written, Path.Combine(args[1], Builder.ContentFolder));
                return 0;
            }
            catch (Exception exception) when (exception is FormatException || exception is IOException)
            {
                Console.Error.WriteLine(exception.Message);
                return 1;
            }
        }
    }
}
