using System;
using System.Collections.Generic;


internal sealed class StringMatcher
{
    public List<string> Entries;

    public StringMatcher()
    {
        Entries = new List<string>();
    }

    public void AddEntry(string t)
    {
        Entries.Add(t);
    }

    //Returns true if an entry reaches the given score
    public bool FindByScore(long len, string toSearch)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            long l = ComputeScore(Entries[i], toSearch);
            if (l == len)
            {
                Console.WriteLine("Found result: " + Entries[i]);
                return true;
            }
        }
        Console.WriteLine("No result with length: " + len + " found");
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
        if (inputString == null || inputString.Length == 0 || stringToSearch.Length == 0)
        {
            return 0;
        }

        int multiPlier = 0;

        //both strings are repeated up to the length of the longer one
        if (inputString.Length > multiPlier)
        {
            multiPlier = inputString.Length;
        }
        if (stringToSearch.Length > multiPlier)
        {
            multiPlier = stringToSearch.Length;
        }

        char[] wrappedTargetString = new char[multiPlier];
        char[] wrappedInputString = new char[multiPlier];
        char[] ctos = stringToSearch.ToCharArray();
        char[] cinput = inputString.ToCharArray();


        for (int i = 0; i < multiPlier; i++)
        {
            wrappedTargetString[i] = ctos[i % stringToSearch.Length];
            wrappedInputString[i] = cinput[i % inputString.Length];
        }

        string s = new string(wrappedTargetString);
        string i2 = new string(wrappedInputString);
        Console.Write("Trying to match:" + s.ToString() + " with target:" + i2.ToString() + " found");

        //figure dot product
        long resultlen = 0;
        for (int i = 0; i < multiPlier; i++)
        {
            long f = wrappedTargetString[i];
            long v = wrappedInputString[i];

            f *= f;
            v *= v;

            resultlen += f * v;
        }
        long end = resultlen;
        Console.WriteLine("Result: " + end);
        return end;
    }
}
