/*
 * Holds one load-case row and static helpers that parse load-case labels such as "(020)
 * Serv+W(X)+Fi". GetLoadDescription removes any "(*)" marker and the text up to and including the
 * first closing parenthesis. The other helpers split that description on '+' and test each term
 * with IsOccasionalTerm. Its result for "U1" depends on the shared static IsU1Snow flag, so set
 * that flag before classifying.
 */
using System.Linq;
using System.Windows.Controls;

namespace RalleTro.Tools
{
    public class LCASES_TBL
    {
        /// <summary>
        /// Shared by every instance; when true, "U1" is not treated as occasional.
        /// </summary>
        public static bool IsU1Snow { get; set; }

        public string JOBNAME;
        public int LCASE_NUM { get; set; } = 0;
        public string LCASE { get; set; }
        public string LCASEDESC;
        public string LCASEDESC2;
        /// <summary>
        /// -1 marks an unknown value, and LCASE_MUMULTI_STR shows "Not Known" for any negative
        /// value.
        /// </summary>
        public double LCASE_MUMULTI { get; set; } = -1;

        public bool LCASE_ISFORSPRHOT = false;

        public string LCASE_MUMULTI_STR
        {
            get
            {
                if (LCASE_MUMULTI >= 0)
                {
                    return LCASE_MUMULTI.ToString("0.000");
                }
                else { return "Not Known"; }
            }
        }
        public static bool IsOccasionalTerm(string term)
        {
            if (string.IsNullOrWhiteSpace(term))
                return false;

            term = term.Trim().ToUpperInvariant();

            if (term.StartsWith("WIN")) return true;
            // Any term starting with F, such as "Fi", counts as occasional.
            if (term.StartsWith("F")) return true;
            // Only U followed by a single digit from 1 to 9 matches, so "U3" counts but "U10",
            // with length 3, does not.
            if (term.Length == 2 && term[0] == 'U' && term[1] >= '1' && term[1] <= '9')
            {
                if (term == "U1" && IsU1Snow) return false;
                return true;
            }

            return false;
        }

        public static bool HasOccasionalLoad(string loadCase)
        {
            if (string.IsNullOrWhiteSpace(loadCase))
                return false;

            var desc = GetLoadDescription(loadCase);
            return desc.Split('+').Any(term => IsOccasionalTerm(term));
        }

        public static string GetLoadDescription(string loadCase)
        {
            if (string.IsNullOrWhiteSpace(loadCase))
                return "";

            loadCase = loadCase.Replace("(*)", "").Trim();

            // Expect something like: "(020) Serv+W(X)+Fi"
            int closeParen = loadCase.IndexOf(')');
            if (closeParen >= 0)
                return loadCase.Substring(closeParen + 1).Trim();

            return loadCase;
        }

        public static string GetOperatingLoadDescription(string loadCase)
        {
            var desc = GetLoadDescription(loadCase);
            var terms = desc.Split('+');
            // For example, "(020) Serv+W(X)+Fi" gives "Serv+W(X)" because "Fi" is dropped.
            var kept = terms.Where(term => !IsOccasionalTerm(term))
                            .Select(term => term.Trim());
            return string.Join("+", kept);
        }

        public string LCASE_SHOW
        {
            get
            {
                // Left-pads numbers of up to three digits to a width of three, so 7 becomes "  7".
                return (new string(' ', 3 - LCASE_NUM.ToString().Length)) + LCASE_NUM + " " + LCASE + " " + LCASEDESC;
            }
        }
    }
}
