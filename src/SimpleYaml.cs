using System;
using System.Collections.Generic;


/// <summary>
/// Reads nested "key: value" lines into a flat map with dot-joined keys such as "a.b".
/// </summary>
public class SimpleYaml
{
    public Dictionary<string, string> values;

    public SimpleYaml(string yaml)
    {
        values = new Dictionary<string,string>();
        string[] lines = yaml.Split('\n');
        Stack<string> stack = new Stack<string>();
        foreach (string line in lines)
        {
            if (line.Trim().Length == 0)
                continue;
            if (line.Trim().StartsWith("#"))
                continue;
            // Only lines holding a colon are read; the value is all the text after the first
            // colon.
            if (!line.Contains(":"))
                continue;
            string[] parts = line.Split(new char[] { ':' }, 2);
            string key = parts[0];
            string value = parts[1].Trim();
            if (key.Trim().Length == 0)
                continue;
            // Sections are closed until the key's indent is at least four spaces per open
            // level.
            while (stack.Count > 0)
            {
                string val = String.Empty.PadRight(stack.Count * 4, ' ');
                if (key.StartsWith(val))
                    break;
                else
                    stack.Pop();
            }
            // A key with no value opens a section whose name prefixes later keys.
            if (value.Length == 0)
            {
                stack.Push(key.Trim());
            }
            else
            {
                // Stack.ToArray lists the innermost section first, so it is reversed to join the
                // outermost first. A repeated key throws from Add.
                string[] sections = stack.ToArray();
                Array.Reverse(sections);
                if (stack.Count > 0)
                    values.Add(string.Join(".", sections) + "." + key.Trim(), value.Trim());
                else
                    values.Add(key.Trim(), value.Trim());
            }
        }
    }
}
