/*
 * Reads goods.txt as lines of good id, group code, quantity and price, and sums quantity times
 * price into the document sum. Reads rules.txt as lines of name, priority, active flag and script.
 * Hands both to PRInterpretator, runs GetResult, then prints each good's discount and state and
 * each rule's result and message. Both files are read from the folder named by the first argument,
 * or from the application's base directory when no argument is given.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using PriceRules.Telbebex.Operations.PriceRules;

namespace PriceRulesDemo
{
    /// <summary>Applies the rules of rules.txt to the document of goods.txt and prints the outcome.</summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory;
            PriceRuleParameter parameter = new PriceRuleParameter();
            double documentSum = 0;
            foreach (string[] fields in Records(Path.Combine(folder, "goods.txt"), 4))
            {
                TRowData row = new TRowData();
                // int.Parse uses the current culture, while the doubles below are parsed with the
                // invariant one so that "2.5" reads the same everywhere.
                row.GoodID = int.Parse(fields[0]);
                row.GroupCode = fields[1];
                row.Qtty = double.Parse(fields[2], CultureInfo.InvariantCulture);
                row.Price = double.Parse(fields[3], CultureInfo.InvariantCulture);
                // A good with quantity 3 and price 2.5 gets PriceSum 7.5, and that amount is added
                // to the document sum.
                row.PriceSum = row.Qtty * row.Price;
                // Each row starts with an array of ten zeros for PriceGroups.
                row.PriceGroups = new double[10];
                parameter.Goods.Add(row);
                documentSum += row.PriceSum;
            }
            parameter.DocumentSum = documentSum;

            ArrayList rules = new ArrayList();
            foreach (string[] fields in Records(Path.Combine(folder, "rules.txt"), 4))
            {
                TRuleStructure rule = new TRuleStructure();
                rule.Name = fields[0];
                rule.Priority = int.Parse(fields[1]);
                // bool.Parse accepts only "true" or "false" in any letter case and throws on any
                // other text.
                rule.Active = bool.Parse(fields[2]);
                // Splitting stops at four fields, so any ';' inside the script stays part of this
                // field.
                rule.Script = fields[3];
                rules.Add(rule);
            }

            PRInterpretator interpreter = new PRInterpretator(parameter, rules);
            interpreter.GetResult();

            Console.WriteLine("Document sum {0}", documentSum.ToString(CultureInfo.InvariantCulture));
            Console.WriteLine("good  quantity  price  discount  state");
            foreach (TRowData row in interpreter.Parameter.Goods)
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,4}  {1,8}  {2,5}  {3,8}  {4}", row.GoodID, row.Qtty, row.Price, row.Discount, row.State));
            Console.WriteLine("rule        result       message");
            // Results are printed in the order in which the interpreter holds them.
            foreach (PRInterpretator.TResultStructure result in interpreter.Results)
                Console.WriteLine("{0,-10}  {1,-11}  {2}", result.RuleName, result.RuleResult, result.Message);
        }

        /// <summary>The lines of a file split at ';' into at most count fields, without blanks and # comments.</summary>
        private static IEnumerable Records(string path, int count)
        {
            // File.ReadAllLines loads the whole file on the first MoveNext, and lines are then
            // yielded one at a time.
            foreach (string line in File.ReadAllLines(path))
            {
                // Blank lines are detected after trimming, but '#' must be the first character, so
                // an indented comment line is still parsed. A line with fewer than four fields
                // makes the caller's indexing throw.
                if (line.Trim().Length > 0 && !line.StartsWith("#"))
                    yield return line.Split(new[] { ';' }, count);
            }
        }
    }
}
