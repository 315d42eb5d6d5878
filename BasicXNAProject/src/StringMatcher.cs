/*
 * Scores strings against a search string by tiling both to the longer length and summing, position
 * by position, the product of their squared character codes. FindByScore stops at the first entry
 * whose score equals the target exactly; ScoreAll only produces the console lines ComputeScore
 * writes.
 */
using System;
using System.Collections.Generic;


internal sealed class StringMatcher
{
    public List<string> Entries;

    public StringMatcher()
    {
        Entries = new List<string>();
    }

    public void AddEntry(string entry)
    {
        Entries.Add(entry);
    }

    //Returns true if an entry reaches the given score
    public bool FindByScore(long targetScore, string toSearch)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            long score = ComputeScore(Entries[i], toSearch);
            // Exact equality, so an entry scoring one off does not match; with duplicate entries
            // the first in list order is reported.
            if (score == targetScore)
            {
                Console.WriteLine("Found result: " + Entries[i]);
                return true;
            }
        }
        Console.WriteLine("No result with length: " + targetScore + " found");
        return false;
    }
    
    public void ScoreAll(string toSearch)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            ComputeScore(Entries[i], toSearch);
        }
    }

    public static long ComputeScore(string inputString, string stringToSearch)
    {
        // An empty or null entry, or an empty search string, scores 0, so FindByScore with target
        // 0 matches the first such entry.
        if (inputString == null || inputString.Length == 0 || stringToSearch.Length == 0)
        {
            return 0;
        }

        int wrappedLength = 0;

        //both strings are repeated up to the length of the longer one
        if (inputString.Length > wrappedLength)
        {
            wrappedLength = inputString.Length;
        }
        if (stringToSearch.Length > wrappedLength)
        {
            wrappedLength = stringToSearch.Length;
        }

        char[] wrappedTargetString = new char[wrappedLength];
        char[] wrappedInputString = new char[wrappedLength];
        char[] targetChars = stringToSearch.ToCharArray();
        char[] inputChars = inputString.ToCharArray();


        // Tiling by modulo: entry "ab" against "xyz" gives length 3, pairing "aba" with "xyz".
        for (int i = 0; i < wrappedLength; i++)
        {
            wrappedTargetString[i] = targetChars[i % stringToSearch.Length];
            wrappedInputString[i] = inputChars[i % inputString.Length];
        }

        string wrappedTarget = new string(wrappedTargetString);
        string wrappedInput = new string(wrappedInputString);
        Console.Write("Trying to match:" + wrappedTarget + " with target:" + wrappedInput + " found");

        //figure dot product
        long dotProduct = 0;
        for (int i = 0; i < wrappedLength; i++)
        {
            long targetValue = wrappedTargetString[i];
            long inputValue = wrappedInputString[i];

            targetValue *= targetValue;
            inputValue *= inputValue;

            // For that pair the sum is a²x² + b²y² + a²z², each letter standing for its character
            // code; swapping the two strings gives the same result.
            dotProduct += targetValue * inputValue;
        }
        long end = dotProduct;
        Console.WriteLine("Result: " + end);
        return end;
    }
}
