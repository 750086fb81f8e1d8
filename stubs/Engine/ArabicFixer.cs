// Stand-in for the ArabicSupport plug-in: shapes logical Arabic text into the presentation forms and
// visual order that Unity's Text draws, written from the Unicode joining tables.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Letter, its isolated presentation form, and D (dual-joining: isolated, final, initial, medial)
        // or R (right-joining: isolated, final) or U (non-joining).
        static readonly string[] table =
        {
            "\u0621 FE80 U", "\u0622 FE81 R", "\u0623 FE83 R", "\u0624 FE85 R", "\u0625 FE87 R", "\u0626 FE89 D",
            "\u0627 FE8D R", "\u0628 FE8F D", "\u0629 FE93 R", "\u062A FE95 D", "\u062B FE99 D", "\u062C FE9D D",
            "\u062D FEA1 D", "\u062E FEA5 D", "\u062F FEA9 R", "\u0630 FEAB R", "\u0631 FEAD R", "\u0632 FEAF R",
            "\u0633 FEB1 D", "\u0634 FEB5 D", "\u0635 FEB9 D", "\u0636 FEBD D", "\u0637 FEC1 D", "\u0638 FEC5 D",
            "\u0639 FEC9 D", "\u063A FECD D", "\u0641 FED1 D", "\u0642 FED5 D", "\u0643 FED9 D", "\u0644 FEDD D",
            "\u0645 FEE1 D", "\u0646 FEE5 D", "\u0647 FEE9 D", "\u0648 FEED R", "\u0649 FEEF R", "\u064A FEF1 D",
            "\u0671 FB50 R"
        };

        static readonly Dictionary<char, (int form, char joining)> letters = new Dictionary<char, (int, char)>();

        // Lam followed by one of these alefs becomes one ligature (isolated form; final is one more).
        static readonly Dictionary<char, int> lamAlef = new Dictionary<char, int>
        {
            { '\u0622', 0xFEF5 }, { '\u0623', 0xFEF7 }, { '\u0625', 0xFEF9 }, { '\u0627', 0xFEFB }
        };

        static ArabicFixer()
        {
            foreach (var row in table)
            {
                var parts = row.Split(' ');
                letters[parts[0][0]] = (System.Convert.ToInt32(parts[1], 16), parts[2][0]);
            }
        }

        static bool IsMark(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670' || (c >= '\u0610' && c <= '\u061A') || (c >= '\u06D6' && c <= '\u06ED');
        }

        static char Joining(char c)
        {
            if (c == '\u0640') return 'D';
            return letters.TryGetValue(c, out var letter) ? letter.joining : 'U';
        }

        static int Neighbour(string text, int index, int step)
        {
            for (int i = index + step; i >= 0 && i < text.Length; i += step)
                if (!IsMark(text[i])) return i;
            return -1;
        }

        public static string Fix(string text)
        {
            return Reorder(Shape(text ?? ""));
        }

        static string Shape(string text)
        {
            var shaped = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!letters.ContainsKey(c)) { shaped.Append(c); continue; }
                int prev = Neighbour(text, i, -1), next = Neighbour(text, i, 1);
                bool joinsPrevious = prev >= 0 && Joining(text[prev]) == 'D' && Joining(c) != 'U';
                if (c == '\u0644' && next >= 0 && lamAlef.ContainsKey(text[next]))
                {
                    shaped.Append((char)(lamAlef[text[next]] + (joinsPrevious ? 1 : 0)));
                    for (int m = i + 1; m < next; m++) shaped.Append(text[m]);
                    i = next;
                    continue;
                }
                bool joinsNext = Joining(c) == 'D' && next >= 0 && Joining(text[next]) != 'U';
                var letter = letters[c];
                int form = letter.form;
                if (letter.joining == 'D')
                    form += joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0);
                else if (joinsPrevious)
                    form += 1;
                shaped.Append((char)form);
            }
            return shaped.ToString();
        }

        static bool IsLeftToRight(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '\u0660' && c <= '\u0669');
        }

        /// <summary>
        /// Reverses the line into visual order; runs of digits and Latin letters (with the dots, commas
        /// and colons inside them) keep their reading order, and marks stay after their letter.
        /// </summary>
        static string Reorder(string text)
        {
            var units = new List<string>();
            for (int i = 0; i < text.Length;)
            {
                int end = i + 1;
                if (IsLeftToRight(text[i]))
                {
                    while (end < text.Length && (IsLeftToRight(text[end])
                           || ((text[end] == '.' || text[end] == ',' || text[end] == ':') && end + 1 < text.Length && IsLeftToRight(text[end + 1]))))
                        end++;
                }
                else
                {
                    while (end < text.Length && IsMark(text[end])) end++;
                }
                units.Add(text.Substring(i, end - i));
                i = end;
            }
            units.Reverse();
            return string.Concat(units);
        }
    }
}
