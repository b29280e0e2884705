/*
 * Drives the price-rule interpreter over a small two-row document and checks how rule scripts
 * change goods, add rows, record payments and report results. Each run builds a
 * PriceRuleParameter, hands it with the rule list to PRInterpretator, calls GetResult, and then
 * reads the rows from Parameter.Goods and one result entry per executed rule from Results. Further
 * tests cover parsing and rewriting a rule script, querying and deleting its terms, the arithmetic
 * Calculator, and the parameter's quantity sums and reset.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PriceRules.Telbebex.Operations.PriceRules;
using Xunit;

namespace TorveLin.Tests
{
    public class PriceRulesTests
    {
        /// <summary>
        /// Fills a row with its sum precomputed as quantity times price and a ten-slot price-group
        /// array.
        /// </summary>
        private static TRowData Row(int good, string group, double qtty, double price)
        {
            return new TRowData { GoodID = good, GroupCode = group, Qtty = qtty, Price = price, PriceSum = qtty * price, PriceGroups = new double[10] };
        }

        private static TRuleStructure Rule(string name, int priority, string script)
        {
            return new TRuleStructure { Name = name, Priority = priority, Active = true, Script = script };
        }

        /// <summary>The sample document: good 5, 2 x 10 and good 7, 1 x 20.</summary>
        private static PRInterpretator Run(double documentSum, params TRuleStructure[] rules)
        {
            // GetResult changes the rows of this parameter in place, which is why the tests read
            // the outcome back through interpreter.Parameter.
            PriceRuleParameter parameter = new PriceRuleParameter();
            parameter.Goods.Add(Row(5, "a1", 2, 10));
            parameter.Goods.Add(Row(7, "b2", 1, 20));
            parameter.DocumentSum = documentSum;
            PRInterpretator interpreter = new PRInterpretator(parameter, new ArrayList(rules));
            interpreter.GetResult();
            return interpreter;
        }

        private static TRowData Good(PRInterpretator interpreter, int index)
        {
            return (TRowData)interpreter.Parameter.Goods[index];
        }

        private static PRInterpretator.TResultStructure Result(PRInterpretator interpreter, int index)
        {
            // Results is read with a key one above the rule's zero-based run position, so the
            // first executed rule sits at 1 and a Count of 2 covers keys 1 and 2.
            return (PRInterpretator.TResultStructure)interpreter.Results[index + 1];
        }

        [Fact]
        public void LocalTermRepricesOnlyTheMatchingGood()
        {
            // good=5 is tested row by row, so only the first row's price changes and its State
            // marks it as changed.
            PRInterpretator interpreter = Run(40, Rule("r", 1, "IF (good=5) THEN price=1"));
            Assert.Equal(1, Good(interpreter, 0).Price);
            Assert.Equal(RowState.Changed, Good(interpreter, 0).State);
            Assert.Equal(20, Good(interpreter, 1).Price);
            Assert.Equal(RowState.NotChanged, Good(interpreter, 1).State);
            Assert.Equal(PRInterpretator.Result.Success, Result(interpreter, 0).RuleResult);
            // ShowPreview is true because a rule affected the document; the document-sum test
            // shows it false when none did.
            Assert.True(interpreter.ShowPreview());
        }

        [Fact]
        public void NegatedLocalTermAndGroupTermSelectTheOtherRows()
        {
            // NOT good=5 selects only good 7. The group term "a" matches the group code "a1" and
            // not "b2", so only good 5 gets the discount.
            PRInterpretator interpreter = Run(40, Rule("not", 1, "IF (NOT good=5) THEN price=2"), Rule("group", 2, "IF (goodgroup=a) THEN discount=3"));
            Assert.Equal(10, Good(interpreter, 0).Price);
            Assert.Equal(3, Good(interpreter, 0).Discount);
            Assert.Equal(2, Good(interpreter, 1).Price);
            Assert.Equal(0, Good(interpreter, 1).Discount);
        }

        [Fact]
        public void DocumentSumTermDecidesWhetherTheRuleApplies()
        {
            // documentsum decides once for the whole document, so the action reaches both rows or
            // neither.
            TRuleStructure rule = Rule("sum", 1, "IF (documentsum>=100) THEN discount=10");
            PRInterpretator small = Run(50, rule);
            Assert.Equal(0, Good(small, 0).Discount);
            Assert.Equal(PRInterpretator.Result.NotAffected, Result(small, 0).RuleResult);
            Assert.False(small.ShowPreview());

            PRInterpretator large = Run(150, rule);
            Assert.Equal(10, Good(large, 0).Discount);
            Assert.Equal(10, Good(large, 1).Discount);

            // With a sum of 150, <=100 fails and nothing changes; NOT operation=3 applies because
            // the parameter's operation is left at its default, which isn't 3.
            Assert.Equal(0, Good(Run(150, Rule("le", 1, "IF (documentsum<=100) THEN discount=10")), 0).Discount);
            Assert.Equal(1, Good(Run(40, Rule("not3", 1, "IF (NOT operation=3) THEN price=1")), 0).Price);
        }

        [Fact]
        public void ActionsReadDescriptionVariablesWhole()
        {
            // Priorities set the run order, so "global" runs before any price has changed.
            PRInterpretator interpreter = Run(40,
                Rule("global", 1, "IF (good=7) THEN discount=varGlobalPriceSum"),
                Rule("local", 2, "IF (good=5) THEN price=price*3+qtty"),
                Rule("rounded", 3, "IF (good=7) THEN price=rnd 20/3"));
            // varGlobalPriceSum gave 30, the sum of the unit prices 10 + 20, not of the row sums
            // 20 + 20.
            Assert.Equal(30, Good(interpreter, 1).Discount);
            // price*3+qtty on good 5 gives 10 × 3 + 2 = 32; for good 7, rnd 20/3 rounds 6.67 to 7.
            Assert.Equal(32, Good(interpreter, 0).Price);
            Assert.Equal(7, Good(interpreter, 1).Price);
        }

        [Fact]
        public void ContainsGoodLooksAtTheWholeDocument()
        {
            // containsgood checks the whole document, so with good 5 present the negated term
            // fails for every row and the rule is NotAffected.
            PRInterpretator with5 = Run(40, Rule("m", 1, "IF (NOT containsgood=5) THEN message hi"));
            Assert.Equal(PRInterpretator.Result.NotAffected, Result(with5, 0).RuleResult);

            PRInterpretator without9 = Run(40, Rule("m", 1, "IF (NOT containsgood=9) THEN message hi"));
            // With good 9 absent the rule fires, and the result holds the text after "message".
            Assert.Equal(PRInterpretator.Result.Message, Result(without9, 0).RuleResult);
            Assert.Equal("hi", Result(without9, 0).Message);

            // containsggroup naming a group no row has leaves the rule NotAffected.
            Assert.Equal(PRInterpretator.Result.NotAffected, Result(Run(40, Rule("g", 1, "IF (containsggroup=c) THEN message x")), 0).RuleResult);
        }

        [Fact]
        public void RulesRunByPriorityAndStopEndsTheRun()
        {
            // The rules are given out of order; they run sorted by priority as 1, 2, 9.
            PRInterpretator interpreter = Run(40,
                Rule("late", 9, "IF (good=5) THEN price=99"),
                Rule("stop", 2, "IF (good=5) THEN stop no more"),
                Rule("first", 1, "IF (good=5) THEN price=4"));
            // stop ends the run after the "first" and "stop" results, so "late" never runs and the
            // price stays 4; the text after stop becomes the message.
            Assert.Equal(2, interpreter.Results.Count);
            Assert.Equal("first", Result(interpreter, 0).RuleName);
            Assert.Equal(PRInterpretator.Result.StopOperation, Result(interpreter, 1).RuleResult);
            Assert.Equal("no more", Result(interpreter, 1).Message);
            Assert.Equal(4, Good(interpreter, 0).Price);
        }

        [Fact]
        public void CommandsAddGoodsAndSumPayments()
        {
            // addgood 9;qtty;0 adds good 9 with the matching row's quantity (2) and price 0.
            // payment price*2 on good 7 puts 40 into PaymentTransaction. addglobalgood adds two
            // goods split by "|", and "priceout" as a price leaves -1.
            PRInterpretator interpreter = Run(40,
                Rule("gift", 1, "IF (good=5) THEN addgood 9;qtty;0"),
                Rule("pay", 2, "IF (good=7) THEN payment price*2"),
                Rule("global", 3, "IF (documentsum>=10) THEN addglobalgood 11;1;3|12;2;priceout"));
            // Two rows plus one from addgood plus two from addglobalgood, appended in that order,
            // so good 9 is at index 2 and good 12 at 4.
            Assert.Equal(5, interpreter.Parameter.Goods.Count);
            Assert.Equal(9, Good(interpreter, 2).GoodID);
            Assert.Equal(2, Good(interpreter, 2).Qtty);
            Assert.Equal(RowState.New, Good(interpreter, 2).State);
            Assert.Equal(12, Good(interpreter, 4).GoodID);
            Assert.Equal(-1, Good(interpreter, 4).Price);
            Assert.Equal(40, interpreter.Parameter.PaymentTransaction);
            Assert.Equal(PRInterpretator.Result.Payment, Result(interpreter, 1).RuleResult);
            // addglobalgood reports Success, while payment has its own Payment result.
            Assert.Equal(PRInterpretator.Result.Success, Result(interpreter, 2).RuleResult);
        }

        [Fact]
        public void DateTermsCompareTheDocumentDate()
        {
            PriceRuleParameter parameter = new PriceRuleParameter();
            parameter.Goods.Add(Row(5, "a1", 1, 10));
            parameter.DateTime = new DateTime(2026, 12, 18, 15, 0, 0);
            PRInterpretator interpreter = new PRInterpretator(parameter, new ArrayList(new[] {
                Rule("date", 1, "IF (date>=01.12.2026) THEN price=1"),
                Rule("time", 2, "IF (time<=12:00:00) THEN discount=5"),
                Rule("friday", 3, "IF (weekdays=0000100) THEN price=price+1") }));
            interpreter.GetResult();
            // The date rule set the price to 1 and the weekday mask then matched, adding 1 to
            // reach 2; time<=12:00:00 fails at 15:00, so no discount.
            Assert.Equal(2, Good(interpreter, 0).Price);
            Assert.Equal(0, Good(interpreter, 0).Discount);
        }

        [Fact]
        public void AWrongActionIsARuleErrorAndABareExitIsNot()
        {
            // The interpreter shows a MessageBox on this path: close it as soon as it opens.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            // The WinForms Timer ticks through the message loop that MessageBox runs, so it can
            // close the box while the interpreter waits. Only one form is closed per tick, because
            // closing changes Application.OpenForms during the enumeration.
            closer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    form.Close();
                    break;
                }
            };
            closer.Start();
            // colour isn't an action the interpreter knows, so the rule ends as PriceRuleError
            // with "Syntax error".
            PRInterpretator interpreter = Run(40, Rule("bad", 1, "IF (good=5) THEN colour=1"));
            // A bare exit ends the run with an ExitRules result, so the later rule adds no result.
            PRInterpretator exit = Run(40, Rule("exit", 1, "IF (good=5) THEN exit"), Rule("late", 2, "IF (good=5) THEN price=99"));
            // Stopped before the asserts so no tick fires once both runs are done.
            closer.Stop();
            Assert.Equal(PRInterpretator.Result.PriceRuleError, Result(interpreter, 0).RuleResult);
            Assert.Equal("Syntax error", Result(interpreter, 0).Message);
            Assert.Equal(1, exit.Results.Count);
            Assert.Equal(PRInterpretator.Result.ExitRules, Result(exit, 0).RuleResult);
        }

        [Fact]
        public void PriceRuleReadsAndWritesItsScript()
        {
            // Parsing keeps the text after THEN as the action and yields one term per
            // parenthesised condition.
            PriceRule rule = new PriceRule(new TRuleStructure { Name = "n", Priority = 4, Active = true, Script = "IF (operation=2,3) AND (NOT Good=5) THEN price=1" });
            Assert.Equal("price=1", rule.ActionString);
            Assert.Equal(2, rule.Terms.TermsCollection.Count);
            // RuleScript rebuilds the script with term names in lower case, so "Good" comes back
            // as "good".
            Assert.Equal("IF (operation=2,3) AND (NOT good=5) THEN price=1", rule.RuleScript());
            TRuleStructure structure = rule.GetRuleStructure();
            Assert.Equal(4, structure.Priority);
            Assert.Equal("n", structure.Name);
            Assert.True(structure.Active);
            // GetRule and GetRuleStructure return the same script.
            Assert.Equal(structure.Script, rule.GetRule().Script);
            // With operation=2,3 the rule is active for Waste but not for Delivery; a rule without
            // an operation term, and the negated operation terms shown, leave Delivery and Sale
            // active.
            Assert.True(rule.ActiveinOperation(TOperType.Waste));
            Assert.False(rule.ActiveinOperation(TOperType.Delivery));
            Assert.True(new PriceRule(Rule("x", 1, "IF (good=1) THEN price=1")).ActiveinOperation(TOperType.Delivery));
            Assert.True(new PriceRule(Rule("x", 1, "IF (NOT operation=2) THEN price=1")).ActiveinOperation(TOperType.Delivery));
            Assert.True(new PriceRule(Rule("x", 1, "IF (operation=2,3) AND (NOT operation=4) THEN price=1")).ActiveinOperation(TOperType.Sale));
        }

        [Fact]
        public void TermsCollectionFindsSortsAndDeletesTerms()
        {
            TermsCollectionClass terms = new PriceRule(Rule("t", 1, "IF (good=5) AND (NOT goodgroup=a) AND (partner=3) AND (good=6) THEN price=1")).Terms;
            // FindTerms matches the exact name, so "good" finds the two good terms and not
            // goodgroup.
            Assert.Equal(2, terms.FindTerms("good").Count);
            Assert.True(terms.HasTerm("goodgroup"));
            // The second HasTerm argument narrows the match: false finds the negated goodgroup
            // term and true doesn't.
            Assert.True(terms.HasTerm("goodgroup", false));
            Assert.False(terms.HasTerm("goodgroup", true));
            Assert.False(terms.HasTerm("user"));
            Assert.True(terms.HasGlobalTerms());
            Assert.True(terms.HasLocalTerms());
            // One of the four terms counts as global and three as local.
            Assert.Equal(1, terms.GlobalTerms().Count);
            Assert.Equal(3, terms.LocalTerms().Count);
            // DeleteTerm with true removes both good terms at once, leaving two, and reports
            // whether it removed anything; goodgroup survives.
            Assert.True(terms.DeleteTerm("good", true));
            Assert.Equal(2, terms.TermsCollection.Count);
            Assert.True(terms.HasTerm("goodgroup"));
            Assert.False(terms.DeleteTerm("user", true));
            Assert.False(new TermsCollectionClass().HasGlobalTerms());

            TermsCollectionClass sums = new PriceRule(Rule("s", 1, "IF (good=5) AND (goodqttysum>=2) THEN price=1")).Terms;
            Assert.True(sums.DeleteTerm("good", true));
            // goodqttysum survives deleting "good", so deletion doesn't match by prefix.
            Assert.True(sums.HasTerm("goodqttysum"));
        }

        [Fact]
        public void CalculatorEvaluatesArithmetic()
        {
            Calculator calculator = new Calculator();
            // * binds before +, parentheses go first, ^ is a power, / is real and \ integer
            // division, % the remainder and ! the factorial.
            Assert.Equal(14, calculator.CalcString("2+3*4"));
            Assert.Equal(20, calculator.CalcString("(2+3)*4"));
            Assert.Equal(8, calculator.CalcString("2^3"));
            Assert.Equal(2.5, calculator.CalcString("5/2"));
            Assert.Equal(2, calculator.CalcString("5\\2"));
            Assert.Equal(1, calculator.CalcString("7%3"));
            Assert.Equal(6, calculator.CalcString("3!"));
            Assert.Equal(-1, calculator.CalcString("2-3"));
            // % and \ bind tighter than + and -: 10 - (7 % 4) = 10 - 3 = 7 and 9 + (7 \ 2) = 9 + 3
            // = 12.
            Assert.Equal(7, calculator.CalcString("10-7%4"));
            Assert.Equal(12, calculator.CalcString("9+7\\2"));
            // Division by zero yields 0 and leaves CalculationError empty.
            Assert.Equal(0, calculator.CalcString("5/0"));
            Assert.Equal(string.Empty, calculator.CalculationError);
            // A closing parenthesis before its opening one throws and records the message.
            Assert.ThrowsAny<Exception>(() => calculator.CalcString("2)+(3"));
            Assert.Equal("The expression is missing a parenthesis", calculator.CalculationError);
            // An unclosed parenthesis must throw too; the five-second wait turns a hang into a
            // failed test instead of a blocked run.
            Assert.True(Task.Run(() => Assert.ThrowsAny<Exception>(() => new Calculator().CalcString("(1+2"))).Wait(5000));
        }

        [Fact]
        public void ParameterSumsQuantitiesAndClears()
        {
            PriceRuleParameter parameter = new PriceRuleParameter();
            parameter.Goods.Add(Row(5, "a", 2, 1));
            parameter.Goods.Add(Row(7, "a", 1, 1));
            parameter.Goods.Add(Row(5, "a", 3, 1));
            parameter.PartnerID = 4;
            // SumGoodQtty adds the quantities over every row of a good: 2 + 3 = 5 for good 5, and
            // 0 for a good with no rows.
            Assert.Equal(5, parameter.SumGoodQtty(5));
            Assert.Equal(0, parameter.SumGoodQtty(9));
            // Clear empties the goods and resets the fields, with DocumentSum going to
            // double.MinValue rather than 0.
            parameter.Clear();
            Assert.Empty(parameter.Goods);
            Assert.Equal(0, parameter.PartnerID);
            Assert.Equal(double.MinValue, parameter.DocumentSum);
        }
    }
}
