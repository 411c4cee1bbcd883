using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Campus.Learning.Scorm.Common
{
    /// <summary>
    /// Упаковщик скриптов ECMAScript по схеме Packer Дина Эдвардса: слова скрипта заменяются кодами
    /// (индекс слова в словаре в системе счисления кодировки), к тексту добавляется функция распаковки.
    /// Результат - выражение eval(function(p,a,c,k,e,r){...}(...)), которое выполняет исходный скрипт.
    /// </summary>
    public class ECMAScriptPacker
    {
        /// <summary>
        /// Кодировка кодов слов
        /// </summary>
        public enum PackerEncoding
        {
            /// <summary>
            /// Без замены слов (скрипт только оборачивается функцией распаковки)
            /// </summary>
            None = 0,
            /// <summary>
            /// Коды - числа по основанию 10
            /// </summary>
            Numeric = 10,
            /// <summary>
            /// Коды - числа по основанию 36 (цифры и строчные латинские буквы)
            /// </summary>
            Mid = 36
        }

        // слова - как их понимает \w в JavaScript (только латиница, цифры и подчеркивание)
        private static readonly Regex WordRegex = new Regex(@"\b\w+\b", RegexOptions.ECMAScript);

        private PackerEncoding encoding;
        private bool fastDecode;
        private bool specialChars;

        public ECMAScriptPacker(PackerEncoding encoding, bool fastDecode, bool specialChars)
        {
            this.encoding = encoding;
            this.fastDecode = fastDecode;
            this.specialChars = specialChars;
        }

        /// <summary>
        /// Упаковка скрипта
        /// </summary>
        public string Pack(string script)
        {
            if (script == null)
                throw new ArgumentNullException("script");

            if (encoding == PackerEncoding.None)
                return "eval(function(p){return p}('" + Escape(script) + "'))";

            int radix = (int)encoding;

            // словарь: слова по убыванию частоты, коды - по порядку
            List<string> words = WordRegex.Matches(script).Cast<Match>()
                .GroupBy(m => m.Value, StringComparer.Ordinal)
                .OrderByDescending(g => g.Count())
                .ThenBy(g => g.First().Index)
                .Select(g => g.Key)
                .ToList();

            // слово, совпадающее с кодом другого слова, должно получить именно этот код,
            // иначе при распаковке оно будет заменено
            string[] keywords = new string[words.Count];
            Dictionary<string, int> codes = new Dictionary<string, int>(StringComparer.Ordinal);
            List<string> rest = new List<string>();
            foreach (string word in words)
            {
                int index;
                if (TryDecode(word, radix, out index) && index < keywords.Length && keywords[index] == null)
                {
                    keywords[index] = word;
                    codes[word] = index;
                }
                else
                    rest.Add(word);
            }
            int free = 0;
            foreach (string word in rest)
            {
                while (keywords[free] != null)
                    free++;
                keywords[free] = word;
                codes[word] = free;
            }

            string payload = WordRegex.Replace(script, m => Encode(codes[m.Value], radix));

            // слово, равное своему коду, в словаре не хранится ("k[c]||e(c)")
            string[] dictionary = new string[keywords.Length];
            for (int i = 0; i < keywords.Length; i++)
                dictionary[i] = keywords[i] == Encode(i, radix) ? "" : keywords[i];

            StringBuilder unpacker = new StringBuilder();
            unpacker.Append("eval(function(p,a,c,k,e,r){e=function(c){return c.toString(a)};");
            if (fastDecode)
                unpacker.Append("if(!''.replace(/^/,String)){while(c--)r[e(c)]=k[c]||e(c);k=[function(e){return r[e]}];e=function(){return'\\\\w+'};c=1};");
            unpacker.Append("while(c--)if(k[c])p=p.replace(new RegExp('\\\\b'+e(c)+'\\\\b','g'),k[c]);return p}");
            unpacker.Append("('").Append(Escape(payload)).Append("',").Append(radix).Append(",").Append(keywords.Length)
                .Append(",'").Append(Escape(string.Join("|", dictionary))).Append("'.split('|'),0,{}))");
            return unpacker.ToString();
        }

        // строковый литерал JavaScript в одинарных кавычках
        private string Escape(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\u2028': sb.Append("\\u2028"); break;
                    case '\u2029': sb.Append("\\u2029"); break;
                    default:
                        // не-ASCII символы - экранированием, если так задано (specialChars)
                        if (specialChars && c > 127)
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        // код слова: индекс в системе счисления radix, как Number.toString(radix) в JavaScript
        private static string Encode(int value, int radix)
        {
            const string digits = "0123456789abcdefghijklmnopqrstuvwxyz";
            if (value == 0)
                return "0";
            StringBuilder sb = new StringBuilder();
            while (value > 0)
            {
                sb.Insert(0, digits[value % radix]);
                value /= radix;
            }
            return sb.ToString();
        }

        private static bool TryDecode(string word, int radix, out int value)
        {
            value = 0;
            if (word.Length == 0 || word.Length > 5 || (word.Length > 1 && word[0] == '0'))
                return false;
            foreach (char c in word)
            {
                int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'z' ? c - 'a' + 10 : -1;
                if (digit < 0 || digit >= radix)
                    return false;
                value = value * radix + digit;
            }
            return true;
        }
    }
}
