// Stand-in for I2 Localization: a term's English text from Resources/I2Languages.csv beside the program.
using System;
using System.IO;
using System.Linq;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string term)
        {
            return File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"))
                .Select(line => line.Split(',')).Where(cells => cells[0] == term).Select(cells => cells[1]).FirstOrDefault();
        }
    }
}
