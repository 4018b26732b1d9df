/*
 * Static helpers for phone-number text. RemoveAnyNonDigit reduces a string to digits and can drop
 * a leading prefix, FindFromRight tests whether one number matches the tail of another, and
 * NumberGrab scans free text for runs that look like phone numbers. The first two both read the
 * shared flag g_bUseSimpleNumberComparison, and when it is false they work on the raw strings.
 * NumberGrab builds each candidate character by character in a buffer and passes every finished
 * buffer to AddToNumberGrabList, which checks its length, trims trailing punctuation and skips
 * duplicates.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BrareMex.Client.OutlookAddin
{
    class OMClient_Globals
    {
        /// <summary>
        /// Shared mutable switch; a change affects every later call of RemoveAnyNonDigit and
        /// FindFromRight.
        /// </summary>
        static internal bool g_bUseSimpleNumberComparison = true;     

        static internal string RemoveAnyNonDigit(string arg_sIn, string arg_sCutAtStart)
        {
            // Null or empty input comes back unchanged, so a caller can get null back.
            if (string.IsNullOrEmpty(arg_sIn))
                return arg_sIn;

            if (!g_bUseSimpleNumberComparison)
                return arg_sIn;

            string sRet = null;
            // Example: "+49 (0)30-123" becomes "49030123", and with the prefix "49" the result is
            // "030123".
            Regex regex = new Regex("[^\\d]");
            sRet = regex.Replace(arg_sIn, "");
            // The prefix is cut once, and only when the digit string starts with it.
            if (!string.IsNullOrEmpty(arg_sCutAtStart) && sRet.StartsWith(arg_sCutAtStart))
                sRet = sRet.Substring(arg_sCutAtStart.Length);
            return sRet;
        }

        /// <summary>
        /// Returns true when the two strings are equal ignoring case, or when arg_sFindWhere ends
        /// with arg_sFindWhat after arg_sFindWhat has been reduced to digits (when the flag is set)
        /// and stripped of leading zeros. Example: "030 1234567" becomes "0301234567", then
        /// "301234567", which "+49301234567" ends with, so the result is true. arg_sFindWhere
        /// itself is not normalised, so any punctuation at its end blocks a match.
        /// </summary>
        static internal bool FindFromRight(string arg_sFindWhere, string arg_sFindWhat)
        {   // ist arg_sFind_FromRight am Ende von arg_sFind_Where?
            if (string.IsNullOrEmpty(arg_sFindWhat) || string.IsNullOrEmpty(arg_sFindWhere))
                return false;

            if (arg_sFindWhere.ToLower().CompareTo(arg_sFindWhat.ToLower()) != 0)
            {
                string sFindWhat = null;
                if (g_bUseSimpleNumberComparison)
                    sFindWhat = RemoveAnyNonDigit(arg_sFindWhat, null);
                else
                    sFindWhat = arg_sFindWhat;

                // Stripping leading zeros lets a number written with a leading 0 match the tail of
                // a number written with a country code.
                while (sFindWhat.StartsWith("0"))
                    sFindWhat = sFindWhat.Substring(1);

                // A search string made only of zeros, or one with no digits, never matches.
                if (string.IsNullOrEmpty(sFindWhat))
                    return false;

                if (!arg_sFindWhere.EndsWith(sFindWhat))
                {
                    while (sFindWhat.StartsWith("0"))
                        sFindWhat = sFindWhat.Substring(1);

                    if (string.IsNullOrEmpty(sFindWhat))
                        return false;

                    if (!arg_sFindWhere.EndsWith(sFindWhat))
                        return false;
                }
            }
            return true;
        }

        //----------------------------------------------------
        static internal int NumberGrab(string arg_sIn, int arg_iMinLen, int arg_iMaxLen, out List<string> arg_lstNumbers)
        {
            // Overload that lets letters through.
            return NumberGrab(arg_sIn, arg_iMinLen, arg_iMaxLen, false,out arg_lstNumbers);
        }

        //----------------------------------------------------
        static internal int NumberGrab(string arg_sIn, int arg_iMinLen, int arg_iMaxLen, bool arg_bNoLettersAllowed, out List<string> arg_lstNumbers)
        {
            // The list is created before any early return, so the caller always gets a list back,
            // empty when nothing is found.
            arg_lstNumbers = new List<string>();
            int iMax = 20;
            int iMin = 6;
            // Bounds given in reverse are swapped, so (15, 6) gives a minimum of 6 and a maximum
            // of 15. The defaults of 20 and 6 are always overwritten.
            if (arg_iMaxLen < arg_iMinLen)
            {
                iMin = arg_iMaxLen; 
                iMax = arg_iMinLen;
            }
            else
            {
                iMax = arg_iMaxLen;
                iMin = arg_iMinLen;
            }
            
            if (string.IsNullOrEmpty(arg_sIn))
                return 0;
            if (arg_bNoLettersAllowed)
            { 
                // check char in range E-HJ-Z
               Regex nolettersallowed = new Regex(@"[E-HJ-Ze-hj-z]+");
                if (nolettersallowed.IsMatch(arg_sIn))
                    return 0;
            }

            // sBuffer holds the candidate including spaces and punctuation. iBufferLen counts only
            // digits, '#', '*' and a kept '+', and the min and max bounds are checked against that
            // count.
            string sBuffer = string.Empty;
            int iBufferLen = 0;
            char[] charlst = arg_sIn.ToCharArray();
            long iPos = 0;
            long iLength = charlst.GetLongLength(0);

            // Example with bounds 6 to 20: for "Tel. +49 30 1234567" the letters and the dot add
            // nothing, and the characters from '+' on build "+49 30 1234567" with a count of 12.
            // That candidate is added when the input ends.
            for (iPos = 0; iPos < iLength; ++iPos)
            {
                char actchar = (char)charlst.GetValue(iPos);

                // An 'i' is kept only as the first character of a candidate and only when a digit
                // follows it. It never adds to the count, and any other 'i' is skipped without
                // ending the candidate.
                if (actchar == 'i' || actchar == 'I')   // i is strange, fax '#' to German Telekom
                {
                    if (iPos < (iLength - 1) && sBuffer == string.Empty && char.IsDigit((char)charlst.GetValue(iPos + 1)))
                        sBuffer += actchar;
                    continue;
                }
                if (char.IsDigit(actchar) || actchar == '#' || actchar == '*')
                {
                    sBuffer += actchar;
                    iBufferLen++;
                    continue;
                }
                if (actchar == '+')
                {
                    // A '+' is kept at most once per candidate, only when another character
                    // follows, and only when the buffer is blank or a digit follows. Spaces around
                    // it are trimmed first.
                    if ((iPos < (iLength - 1))
                        && !sBuffer.Contains(actchar.ToString())                        
                        && (sBuffer.Trim() == string.Empty || char.IsDigit((char)charlst.GetValue(iPos + 1))))
                    {
                        sBuffer = sBuffer.Trim();
                        sBuffer += actchar;
                        iBufferLen++;
                    }
                    continue;
                }
                // Line breaks and '^' close the current candidate.
                if (actchar == '\r' || actchar == '\n' || actchar == '^')
                {   // add new
                    AddToNumberGrabList(iMax, iMin, ref sBuffer, ref iBufferLen, ref arg_lstNumbers);
                    continue;
                }                                              
                if (actchar == '-' || actchar == '\\' || actchar == '/' || actchar == '–' || actchar == '\u0096' || actchar == '.')
                {   //not first character
                    // A separator is kept only inside a candidate and only before a digit, so
                    // "12-34" keeps its dash while "12- " drops it.
                    if (iPos < (iLength - 1)
                        && sBuffer.Trim() != string.Empty
                        && char.IsDigit((char)charlst.GetValue(iPos + 1)))
                    {
                        sBuffer += actchar;
                    }
                    continue;
                }
                if (actchar == '(' || actchar == '[' || actchar == '<' || actchar == '{')
                {
                    // Opening brackets are always appended. A closing bracket is appended only
                    // when its opening bracket is already in the buffer; otherwise it falls
                    // through and ends the candidate.
                    sBuffer += actchar;
                    continue;
                }
                if (actchar == ')' && sBuffer.Contains("("))
                {
                    sBuffer += actchar;
                    continue;
                }
                if (actchar == ']' && sBuffer.Contains("["))
                {
                    sBuffer += actchar;
                    continue;
                }
                if (actchar == '>' && sBuffer.Contains("<"))
                {
                    sBuffer += actchar;
                    continue;
                }
                if (actchar == '}' && sBuffer.Contains("{"))
                {
                    sBuffer += actchar;
                    continue;
                }
                if (char.IsWhiteSpace(actchar))
                {
                    // Trimming before each append turns a run of spaces into one space and drops
                    // spaces at the start of the candidate.
                    sBuffer = sBuffer.Trim();   // only white spaces inbetween digits are allowed
                    sBuffer += actchar;
                    continue;
                }
              
                if (actchar == ':')
                {
                    // Text before a colon is thrown away, not added, so in "12:30" the "12" is
                    // lost.
                    sBuffer = string.Empty;
                    iBufferLen = 0;
                    continue;
                }

                // check
                AddToNumberGrabList(iMax, iMin, ref sBuffer, ref iBufferLen, ref arg_lstNumbers);
            }

            // Flushes the candidate still open when the input ends.
            AddToNumberGrabList(iMax, iMin, ref sBuffer, ref iBufferLen, ref arg_lstNumbers);
            return arg_lstNumbers.Count;
        }

        //----------------------------------------------------
        static private void AddToNumberGrabList(int iMax, int iMin, ref string sBuf, ref int iBufLen, ref List<string> arg_lstNumbers)
        {
            // A candidate is kept only when its count lies within the bounds and it is not a lone
            // "i". Trailing '+', '-', '\', '/' and opening brackets are stripped repeatedly, so
            // "030-1234567 (" ends as "030-1234567".
            if (iBufLen >= iMin && iBufLen <= iMax && sBuf.CompareTo("i") != 0 && sBuf.CompareTo("I") != 0)
            {
                sBuf = sBuf.Trim();
                while (sBuf.EndsWith("+") || sBuf.EndsWith("-")
                    || sBuf.EndsWith("\\") || sBuf.EndsWith("/")
                    || sBuf.EndsWith("(") || sBuf.EndsWith("[") || sBuf.EndsWith("<") || sBuf.EndsWith("{"))
                {
                    sBuf = sBuf.Substring(0, sBuf.Length - 1).TrimEnd();
                }

                Regex isnumber = new Regex(@"[\dA-Da-d]+");
                // The trimmed candidate must still contain a digit or A to D, and an exact
                // duplicate is not added again.
                if (isnumber.IsMatch(sBuf) && !string.IsNullOrEmpty(sBuf) && !arg_lstNumbers.Contains(sBuf))
                    arg_lstNumbers.Add(sBuf);
            }
            // The buffer and the count are reset whether or not the candidate was kept, so the
            // scan always starts a fresh candidate.
            sBuf = string.Empty;
            iBufLen = 0;
        }
    }
}
