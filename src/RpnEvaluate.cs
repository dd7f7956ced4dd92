/*
 * Evaluates and edits boolean expressions whose operands are argument indices, such as "0&!(1|2)",
 * by way of reverse Polish notation (RPN). CheckExpression replaces each index with the 0/1 value
 * of the matching bool, converts that text with CreateRpn and folds it with CalculateRpn.
 * RemoveArgumentsFromExpression builds RPN from the raw indices instead, strips chosen indices run
 * by run in RemoveNumbersFromRpn and turns what is left back into infix text with ParseToInfixRPN.
 * CreateRpn gives '&' and '|' no precedence and emits them only at ')' or at the end, so chains
 * group from the right. SimpleValidateExpression separately checks indices, characters and
 * brackets, and the only shared state is the fixed character list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class RpnEvaluate
{
    /// <summary>
    /// Non-digit characters that SimpleValidateExpression accepts; '-' is not among them.
    /// </summary>
    private static readonly List<char> _availableSigns = new List<char>() { ' ', '(', ')', '&', '|', '!' };

    /// <summary>
    /// Returns false at once for "-1", blank or empty text. Example: arguments [true, false] and
    /// "0&amp;!1" become "1&amp;!0", then RPN "10!&amp;", which evaluates to true.
    /// </summary>
    public static bool CheckExpression(List<bool> arguments, string expression)
    {
        if (expression.Equals("-1") || expression.IsNullOrWhiteSpace() || string.IsNullOrEmpty(expression))
        {
            return false;
        }

        // Bools become 1 and 0 so each argument can be written into the text as a single digit.
        List<int> argumentsInt = ConvertBoolListToInt(arguments);

        StringBuilder argumentBuilder = new StringBuilder();        //  It's responsible for setting argument in expression
        StringBuilder stringBuilder = new StringBuilder();          //  This is used as string with set arguments, to UI

        // Consecutive digits form one index, so "12" means argument 12; an index with no matching
        // bool is written as 0 by GetArgument, and each non-digit character is copied unchanged.
        for(int i = 0; i < expression.Length; i++)
        {
            char ch = expression[i];
            if(char.IsDigit(ch))
            {
                argumentBuilder.Append(ch);
            }
            else
            {
                if(argumentBuilder.Length > 0)
                {
                    stringBuilder.Append(GetArgument(argumentsInt, argumentBuilder));
                    argumentBuilder.Clear();
                }
                stringBuilder.Append(ch);
            }
        }

        // Flushes an index that ends the string, since no later non-digit would trigger it.
        if (argumentBuilder.Length > 0)
        {
            stringBuilder.Append(GetArgument(argumentsInt, argumentBuilder));
            argumentBuilder.Clear();
        }

        string rpn = CreateRpn(stringBuilder.ToString());       //  Rpn - reverse polish notation
        return CalculateRpn(rpn);
    }

    /// <summary>
    /// Every digit character counts as its own argument, in order and with repeats, which fits RPN
    /// built from single-digit indices.
    /// </summary>
    public static List<int> GetAllArgumentsFromRpn(string rpn)
    {
        List<int> arguments = new List<int>();
        
        for(int i = 0; i < rpn.Length; i++)
        {
            if(char.IsDigit(rpn[i]))
            {
                int arg = int.Parse(rpn[i].ToString());
                arguments.Add(arg);
            }
        }

        return arguments;
    }

    /// <summary>
    /// Collects distinct whole numbers in first-seen order; a '-' right before a number makes it
    /// negative, so "0&amp;-1" gives [0, -1].
    /// </summary>
    public static List<int> GetAllArgumentsFromExpression(string expression)
    {
        List<int> list = new List<int>();
        
        StringBuilder numberBuilder = new StringBuilder();

        for (int i = 0; i < expression.Length; i++)
        {
            char ch = expression[i];
            
            if (char.IsDigit(ch))
            {
                if(i > 0)
                {
                    char prevCh = expression[i - 1];
                    if(prevCh == '-')
                    {
                        numberBuilder.Append('-');
                    }
                }

                numberBuilder.Append(ch);

                // A number that ends the string is added here, as no later character would flush
                // it.
                if (i == expression.Length - 1)
                {
                    TryAddArgumentToList(numberBuilder, list);
                }
            }
            else if (numberBuilder.Length > 0)
            {
                TryAddArgumentToList(numberBuilder, list);
            }
        }

        return list;
    }

    /// <summary>
    /// Blank or empty text gives an empty string, and "-1" is passed back unchanged. Example:
    /// "(0&amp;1)|2" with [1] gives RPN "01&amp;2|", then "02|" after removal, then "(0|2)";
    /// removing every argument gives an empty string.
    /// </summary>
    public static string RemoveArgumentsFromExpression(string expression, List<int> numbersToRemove)
    {
        if (expression.IsNullOrWhiteSpace() || string.IsNullOrEmpty(expression))
        {
            return string.Empty;
        }

        if(expression.Equals("-1"))
        {
            return "-1";
        }

        List<int> arguments = GetAllArgumentsFromExpression(expression);
        List<bool> randomedBools = new List<bool>();

        System.Random rd = new System.Random();
        for(int i = 0; i < arguments.Count; i++)
        {
            bool randomResult = rd.NextBool(50);
            randomedBools.Add(randomResult);
        }

        List<int> randomedInts = ConvertBoolListToInt(randomedBools);

        StringBuilder nonPlainArguments = new StringBuilder();

        for(int i = 0; i < arguments.Count; i++)
        {
            nonPlainArguments.AppendFormat("{0} ", arguments[i]);
        }

        StringBuilder argumentBuilder = new StringBuilder();        //  It's responsible for setting argument in expression
        StringBuilder stringBuilder = new StringBuilder();          //  This is used as string with set arguments, to UI

        for (int i = 0; i < expression.Length; i++)
        {
            char ch = expression[i];
            if (char.IsDigit(ch))
            {
                argumentBuilder.Append(ch);
            }
            else
            {
                if (argumentBuilder.Length > 0)
                {
                    stringBuilder.Append(GetArgument(randomedInts, argumentBuilder));
                    argumentBuilder.Clear();
                }
                stringBuilder.Append(ch);
            }
        }

        if (argumentBuilder.Length > 0)
        {
            stringBuilder.Append(GetArgument(randomedInts, argumentBuilder));
            argumentBuilder.Clear();
        }

        // The RPN is built from the index text itself, and any '-' is then dropped so it is not
        // taken for an operator when runs are split.
        string rpn = CreateRpn(expression);     //  Rpn - reverse polish notation
        rpn = rpn.Replace("-", string.Empty);
        Debug.Log("RPN from expression: " + rpn);

        StringBuilder stringTest = new StringBuilder();
        for(int j = 0; j < numbersToRemove.Count; j++)
        {
            stringTest.AppendFormat("{0} ", numbersToRemove[j]);
        }
        string newRpn = RemoveNumbersFromRpn(rpn, numbersToRemove);
        Debug.LogFormat("RPN after removing numbers ({0}): {1}", stringTest.ToString(), newRpn);

        string newInfixExpression = string.Empty;
        // An empty RPN, left when every argument was removed, skips the conversion and yields an
        // empty string.
        if (!newRpn.IsNullOrWhiteSpace() && !string.IsNullOrEmpty(newRpn))
        {
            newInfixExpression = ParseToInfixRPN(newRpn);
        }

        Debug.Log("Back to infix: " + newInfixExpression);

        return newInfixExpression;
    }

    /// <summary>
    /// Parses the collected digits, adds the number only if it is not already listed, and always
    /// clears the builder for the next number.
    /// </summary>
    private static void TryAddArgumentToList(StringBuilder sb, List<int> list)
    {
        int numberFromBuilder = int.Parse(sb.ToString());
        if (!list.Contains(numberFromBuilder))
        {
            list.Add(numberFromBuilder);
        }
        sb.Clear();
    }

    /// <summary>
    /// Rebuilds infix text from single-character RPN tokens on a stack of strings. A '!' right
    /// after a digit wraps that digit ("0!" to "!0"); an operator pops the right, then the left
    /// operand and pushes "(left op right)", or "!(...)" when the next token is '!', which that '!'
    /// then skips because the flag is false. Example: "01&amp;!" gives "!(0&amp;1)".
    /// </summary>
    private static string ParseToInfixRPN(string expression)
    {
        System.Collections.Stack apcStack = new System.Collections.Stack();
        bool waitingForNegation = false;

        for (int i = 0; i < expression.Length; i++)
        {
            char token = expression[i];

            if (IsIntNumber(token.ToString()))
            {
                apcStack.Push(token + string.Empty);
                waitingForNegation = true;
            }
            else if (token == '!')
            {
                if (waitingForNegation)
                {
                    string numberAsString = (string)apcStack.Pop();
                    apcStack.Push("!" + numberAsString);
                    waitingForNegation = false;
                }
                else
                {
                    waitingForNegation = false;
                }
            }
            else
            {
                string op2 = (string)apcStack.Peek();
                apcStack.Pop();
                string op1 = (string)apcStack.Peek();
                apcStack.Pop();

                if (i < (expression.Length - 1) && expression[i + 1] == '!')
                {
                    apcStack.Push("!(" + op1 + token + op2 + ")");
                }
                else
                {
                    apcStack.Push("(" + op1 + token + op2 + ")");
                }

                waitingForNegation = false;
            }
        }

        return (string)apcStack.Peek();
    }

    /// <summary>
    /// For the one-character tokens passed in, this holds for '0' to '9'.
    /// </summary>
    private static bool IsIntNumber(string token)
    {
        int value;
        return int.TryParse(token, out value);
    }

    /// <summary>
    /// Returns true with an empty errorText when valid; otherwise errorText holds the first failure
    /// found.
    /// </summary>
    public static bool SimpleValidateExpression(string expression, int argumentsCount, out string errorText)
    {
        errorText = string.Empty;

        // An empty expression with no arguments passes every later check and returns true.
        if(expression.Length > 0 && argumentsCount == 0)
        {
            errorText = "Special expression wouldn't work if there is no arguments below";
            return false;
        }

        List<int> argumentsInExpression = GetAllArgumentsFromExpression(expression);
        // Duplicates count once, so "0&0" counts as one argument.
        if (argumentsInExpression.Count != argumentsCount)
        {
            errorText = string.Format("Arguments count doesn't match arguments count in special expression. {0} arguments below and {1} arguments in special expression.", argumentsCount, argumentsInExpression.Count);
            return false;
        }

        // After sorting, the distinct indices must be exactly 0 to argumentsCount-1; with count 3
        // and indices {0, 1, 3}, slot 2 holds 3 and that index is reported.
        argumentsInExpression.Sort((x, y) => x - y);
        for (int i = 0; i < argumentsCount; i++)
        {
            if(argumentsInExpression[i] != i)
            {
                errorText = string.Format("There is no argument '{0}' below.", argumentsInExpression[i]);
                return false;
            }
        }

        for(int i = 0; i < expression.Length; i++)
        {
            char ch = expression[i];
            if(!_availableSigns.Contains(ch) && !char.IsDigit(ch))
            {
                errorText = string.Format("Illegal character: {0}", ch);
                return false;
            }
        }

        // The counts are compared, and a ')' that comes before its '(' is also rejected, so ")("
        // fails this check.
        int leftBracketsCount = expression.Count(x => x == '(');
        int rightBracketsCount = expression.Count(x => x == ')');

        int bracketsDepth = 0;
        // The loop stops as soon as the depth drops below zero, so a negative result marks a ')'
        // with no open '(' before it.
        for (int i = 0; i < expression.Length && bracketsDepth >= 0; i++)
        {
            bracketsDepth += expression[i] == '(' ? 1 : (expression[i] == ')' ? -1 : 0);
        }

        bool hasCorrectBractets = leftBracketsCount == rightBracketsCount && bracketsDepth >= 0;
        if(!hasCorrectBractets)
        {
            // Equal counts in the wrong order fall through to the left-bracket message.
            if(leftBracketsCount > rightBracketsCount)
            {
                errorText = "Right bracket ')' missing.";
            }
            else
            {
                errorText = "Left bracket '(' missing.";
            }
        }
        
        return hasCorrectBractets;
    }

    /// <summary>
    /// Maps true to 1 and false to 0, keeping order and length.
    /// </summary>
    private static List<int> ConvertBoolListToInt(List<bool> arguments)
    {
        List<int> intArguments = new List<int>();

        for (int i = 0; i < arguments.Count; i++)
        {
            if(arguments[i])
            {
                intArguments.Add(1);
            }
            else
            {
                intArguments.Add(0);
            }
        }

        return intArguments;
    }

    /// <summary>
    /// Reads the collected digits as an index into intArguments and returns that 0/1 value. Text
    /// that does not parse as an int, such as an index too large for int, or an index at or past
    /// the end of the list logs an error and gives 0, so that argument evaluates as false.
    /// </summary>
    private static int GetArgument(List<int> intArguments, StringBuilder stringBuilder)
    {
        int numberFromBuilder;
        if(int.TryParse(stringBuilder.ToString(), out numberFromBuilder) && numberFromBuilder < intArguments.Count)
        {
            return intArguments[numberFromBuilder];
        }
        else
        {
            if(intArguments != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < intArguments.Count; i++)
                {
                    sb.AppendFormat("{0} ", intArguments[i]);
                }

                Debug.LogErrorFormat("Cannot get argument from expresion! arguments: {0} text: {1}", sb.ToString(), stringBuilder.ToString());
            }
            else
            {
                Debug.LogErrorFormat("Cannot get argument from expresion! arguments: null, text: {1}", intArguments, stringBuilder.ToString());
            }

            return 0;
        }
    }

    /// <summary>
    /// Converts infix to RPN without precedence: '&amp;' and '|' wait on a list until ')' or the
    /// end and are then emitted newest first, so "1&amp;0|1" gives "101|&amp;", grouping as
    /// 1&amp;(0|1). A '!' is emitted after the operand or bracket group it precedes; spaces are
    /// dropped and any other character is copied as an operand.
    /// </summary>
    private static string CreateRpn(string expression)
    {
        StringBuilder result = new StringBuilder();
        List<char> signs = new List<char>();
        bool waitingNegation = false;

        for (int i = 0; i < expression.Length; i++)
        {
            char current = expression[i];

            switch (current)
            {
                case ' ':
                    continue;
                case '(':
                    AddBracket(ref signs, ref waitingNegation);
                    break;
                case ')':
                    RewriteAllSignsUntilBracket(ref signs, ref result);
                    break;
                case '&':
                case '|':
                    signs.Add(current);
                    break;
                case '!':
                    // The negation is held until the next digit or '(' so it can be emitted after
                    // that operand.
                    waitingNegation = true;
                    break;
                default:
                    AddDigit(ref result, ref waitingNegation, current);
                    break;
            }
        }

        RewriteAllSigns(ref signs, ref result);
        return result.ToString();
    }

    /// <summary>
    /// A pending '!' goes onto the list just below the '(' so RewriteAllSignsUntilBracket emits it
    /// right after the group closes.
    /// </summary>
    private static void AddBracket(ref List<char> signs, ref bool waitingNegation)
    {
        if (waitingNegation)
        {
            waitingNegation = false;
            signs.Add('!');
        }

        signs.Add('(');
    }

    /// <summary>
    /// Moves operators back to the nearest '(' into the output, top first, drops the '(' and then
    /// emits a '!' that sat below it. If no '(' remains, the list is emptied and RemoveAt(-1)
    /// throws ArgumentOutOfRangeException; SimpleValidateExpression rejects such a ')'.
    /// </summary>
    private static void RewriteAllSignsUntilBracket(ref List<char> signs, ref StringBuilder result)
    {
        int lastIndex = signs.Count - 1;

        for (int i = lastIndex; i >= 0 && signs[i] != '('; i--)
        {
            result.Append(signs[i]);
            signs.RemoveAt(i);
        }

        //  Remove left bracket
        lastIndex = signs.Count - 1;
        signs.RemoveAt(lastIndex);

        lastIndex = signs.Count - 1;
        if (lastIndex >= 0 && signs[lastIndex] == '!')
        {
            result.Append(signs[lastIndex]);
            signs.RemoveAt(lastIndex);
        }
    }

    /// <summary>
    /// The '!' follows its digit directly, so "!0" becomes "0!".
    /// </summary>
    private static void AddDigit(ref StringBuilder stringBuilder, ref bool waitingNegation, char digit)
    {
        stringBuilder.Append(digit);

        if (waitingNegation)
        {
            waitingNegation = false;
            stringBuilder.Append('!');
        }
    }

    /// <summary>
    /// Flushes what is left from the newest operator to the oldest, then empties the list.
    /// </summary>
    private static void RewriteAllSigns(ref List<char> signs, ref StringBuilder result)
    {
        for (int i = signs.Count - 1; i >= 0; i--)
        {
            result.Append(signs[i]);
        }

        signs.Clear();
    }

    /// <summary>
    /// Drops any '-', pushes each digit as its value and applies every other character through
    /// RpnOperation; the top of the stack is the result.
    /// </summary>
    private static bool CalculateRpn(string rpn)
    {
        List<int> stack = new List<int>();
        rpn = rpn.Replace("-", string.Empty);

        for (int i = 0; i < rpn.Length; i++)
        {
            char currenSign = rpn[i];

            if (char.IsDigit(currenSign))
            {
                int digit = (int)char.GetNumericValue(currenSign);
                stack.Add(digit);
            }
            else
            {
                RpnOperation(ref stack, currenSign);
            }
        }

        return GetRpnResult(stack);
    }

    /// <summary>
    /// Removes the given indices from RPN in passes. Each pass splits the RPN into runs of digits
    /// followed by operators, rewrites each run through RemoveRpnOperation and joins the results.
    /// An RPN whose digits are all targets, or that has no digits, returns empty at once. Example:
    /// "01&amp;2|" without 1 splits into "01&amp;" and "2|", giving "0" and "2|", so "02|".
    /// </summary>
    private static string RemoveNumbersFromRpn(string rpn, List<int> numbersToRemove)
    {
        List<int> stack = new List<int>();
        List<char> signs = new List<char>();
        StringBuilder rpnSb = new StringBuilder();
        StringBuilder resultBuilder = new StringBuilder();
        bool isCalculatingPossible = false;

        List<int> arguments = GetAllArgumentsFromRpn(rpn);
        if(ListsHaveSameNumbers(arguments, numbersToRemove))
        {
            return string.Empty;
        }

        // A pass may remove only the '!' next to a target and keep its digit, so passes repeat
        // while any target remains, rereading the digits each time, up to 1000.
        for (int r = 0; HasAnyNumber(arguments, numbersToRemove) && r < 1000; arguments = GetAllArgumentsFromRpn(rpn), r++)
        {
            for (int i = 0; i < rpn.Length; i++)
            {
                char currenSign = rpn[i];
                int digit = (int)char.GetNumericValue(currenSign);

                if (char.IsDigit(currenSign))
                {
                    // A digit after operators starts a new run, so the finished run is rewritten
                    // before this digit is stored.
                    if (isCalculatingPossible)
                    {
                        resultBuilder.Append(RemoveRpnOperation(stack, signs, numbersToRemove));
                        isCalculatingPossible = false;
                        rpnSb.Clear();
                        stack.Clear();
                        signs.Clear();
                    }

                    stack.Add(digit);

                }
                else
                {
                    isCalculatingPossible = true;
                    signs.Add(currenSign);
                }

                // The final character closes the last run.
                if (i == rpn.Length - 1)
                {
                    resultBuilder.Append(RemoveRpnOperation(stack, signs, numbersToRemove));
                    isCalculatingPossible = false;
                    rpnSb.Clear();
                    stack.Clear();
                    signs.Clear();
                }

                rpnSb.Append(currenSign);
            }

            rpn = resultBuilder.ToString();
            resultBuilder.Clear();
        }

        return rpn;
    }

    /// <summary>
    /// True when every element of list1 is in list2, and also when list1 is empty.
    /// </summary>
    private static bool ListsHaveSameNumbers(List<int> list1, List<int> list2)
    {
        for(int i = 0; i < list1.Count; i++)
        {
            int curentElement = list1[i];
            if(!list2.Contains(curentElement))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when the lists share at least one value.
    /// </summary>
    private static bool HasAnyNumber(List<int> list1, List<int> list2)
    {
        for (int i = 0; i < list1.Count; i++)
        {
            int curentElement = list1[i];
            if (list2.Contains(curentElement))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rewrites one run: operands on stack, bottom first, and the operators after them. Operands
    /// are walked from the top, and the one removingOffset places down maps to operator slot
    /// removingOffset-1, the top sharing slot 0. A matched '!' is removed alone and the operand
    /// kept; any other matched operator is marked, skipped for later operands and removed with its
    /// operand. Example: stack [0, 1], signs ['&amp;'], removing 1 uses slot 0, leaving "0".
    /// </summary>
    private static string RemoveRpnOperation(List<int> stack, List<char> signsStack, List<int> toRemove)
    {
        int removingOffset = 0;
        List<int> signsToRemove = new List<int>();

        int i = stack.Count;
        while (i-- > 0)
        {
            //  Checking if number is equal to argument we would like to remove and if sign index we get is not equal to already removed sign
            if (toRemove.Contains(stack[i]))
            {
                int signIndex = Mathf.Clamp(removingOffset - 1, 0, int.MaxValue);
                // A leading '!' belongs to the top operand, so lower operands map one slot further.
                if (removingOffset > 0 && signIndex + 1 < signsStack.Count && signsStack[0] == '!')
                {
                    signIndex++;
                }
                if (!signsToRemove.Contains(signIndex) && signIndex < signsStack.Count)
                {
                    if (signsStack[signIndex] == '!')
                    {
                        signsStack.RemoveAt(signIndex);
                    }
                    else
                    {
                        signsToRemove.Add(signIndex);
                        stack.RemoveAt(i);
                    }
                }
            }

            removingOffset++;
        }

        // Slots were recorded in rising order, so deleting from the last recorded down keeps
        // earlier indices pointing at the same operators.
        i = signsToRemove.Count;
        while (i-- > 0)
        {
            int smth = signsToRemove[i];
            signsStack.RemoveAt(signsToRemove[i]);
        }

        // The run is rebuilt as the remaining digits in order followed by the remaining operators.
        StringBuilder s = new StringBuilder();
        for(i = 0; i < stack.Count; i++)
        {
            s.Append(stack[i].ToString());
        }

        for (i = 0; i < signsStack.Count; i++)
        {
            s.Append(signsStack[i]);
        }

        return s.ToString();
    }

    /// <summary>
    /// Pops the top value; '&amp;' and '|' also pop a second one, using 0 when none is left, and
    /// push 1 or 0, where only 1 counts as true. '!' turns 0 into 1 and anything else into 0, and
    /// another character pushes the value back unchanged. Example: [1, 0] with '|' gives [1].
    /// </summary>
    private static void RpnOperation(ref List<int> stack, char currentSign)
    {
        int operand1 = stack[stack.Count - 1];
        int operand2 = 0;
        stack.RemoveAt(stack.Count - 1);

        switch (currentSign)
        {
            case '&':
                if (stack.Count > 0)
                {
                    operand2 = stack[stack.Count - 1];
                    stack.RemoveAt(stack.Count - 1);
                }

                if (operand1 == 1 && operand2 == 1)
                {
                    operand1 = 1;
                }
                else
                {
                    operand1 = 0;
                }
                break;
            case '|':
                if (stack.Count > 0)
                {
                    operand2 = stack[stack.Count - 1];
                    stack.RemoveAt(stack.Count - 1);
                }

                if (operand1 == 1 || operand2 == 1)
                {
                    operand1 = 1;
                }
                else
                {
                    operand1 = 0;
                }
                break;
            case '!':
                operand1 = operand1 == 0 ? 1 : 0;
                break;
        }

        stack.Add(operand1);
    }

    /// <summary>
    /// An empty stack logs an error and gives false; otherwise the result is whether the top value
    /// is 1, and values below it are ignored.
    /// </summary>
    private static bool GetRpnResult(List<int> stack)
    {
        if (stack.Count == 0)
        {
            Debug.LogError("cannot calculate RPN!");
            return false;
        }
        else if (stack[stack.Count - 1] == 1)
        {
            return true;
        }

        return false;
    }
}
