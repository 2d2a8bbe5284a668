/*
 * Splits a comma-separated string of search terms into a list; null or empty input gives an empty
 * list, and text without commas becomes one term.
 */
using System;
using System.Collections.Generic;

namespace RalnoRen
{
    public static class SearchCategoryParser
    {
        public static List<string> ParseSearchTerms(string inputString)
        {
            List<string> searchTermsList = new List<string>();

            if (!(string.IsNullOrEmpty(inputString)))
            {
                // One leading and one trailing comma are removed before splitting, so ",a,b,"
                // gives a and b; inner empty items stay ("a,,b" gives a, empty, b) and spaces are
                // not trimmed.
                if (inputString.Contains(","))
                {
                    if (inputString.StartsWith(","))
                    {
                        inputString = inputString.Substring(1);
                    }

                    if (inputString.EndsWith(","))
                    {
                        inputString = inputString.Substring(0, inputString.Length - 1);
                    }

                    string[] array = inputString.Split(new char[] { ',' });
                    searchTermsList.AddRange(array);
                }
                else
                {
                    searchTermsList.Add(inputString);
                }
            }

            return searchTermsList;
        }
    }
}
