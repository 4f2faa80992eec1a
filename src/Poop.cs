/*
 * Turns a condition string into a tree of logic nodes once, at construction, and Satisfied
 * evaluates that tree against an aura array on each call. The syntax is prefix: a bare integer is
 * the index of an aura that must be solved, and a parenthesised form holds an operator and its
 * operands, e.g. "(& 0 (| 1 2))" means aura 0 solved and either aura 1 or 2 solved. Split peels
 * off one parenthesis level into tokens, and GetNode recurses on each operand token.
 */
using UnityEngine;
using System.Collections.Generic;

public class Poop
{
    private string expr;
    private LogicNode root;
    abstract class LogicNode
    {
        public abstract bool evaluate(Aura[] g);
    }
    class AndNode : LogicNode
    {
        private LogicNode arg1, arg2;
        public AndNode(LogicNode arg1, LogicNode arg2)
        {
            this.arg1 = arg1;
            this.arg2 = arg2;
        }

        public override bool  evaluate(Aura[] g)
        {
            // && here and || in OrNode short-circuit, so the right operand is skipped once the
            // left one decides the result.
            return arg1.evaluate(g) && arg2.evaluate(g);
        }
    }
    class OrNode: LogicNode
    {
        private LogicNode arg1, arg2;
        public OrNode(LogicNode arg1, LogicNode arg2)
        {
            this.arg1 = arg1;
            this.arg2 = arg2;
        }

        public override bool evaluate(Aura[] g)
        {
            return arg1.evaluate(g) || arg2.evaluate(g);
        }
    }
     class NotNode : LogicNode
    {
        private LogicNode arg;
        public NotNode(LogicNode arg)
        {
            this.arg = arg;
        }

        public override bool evaluate(Aura[] g)
        {
            return !arg.evaluate(g);
        }
    }

     class ValueNode: LogicNode
    {
        private int i;
        public ValueNode(int i)
        {
            this.i = i;
        }

        public override bool evaluate(Aura[] g)
        {
            // The parsed integer indexes the aura array directly, counting from 0; an index
            // outside the array throws.
            return g[i].Solved();
        }
    }
    public Poop(string expr)
    {
        this.expr = expr;
        root = GetNode(this.expr);
    }

    public bool Satisfied(Aura[] g)
    {
        return root.evaluate(g);
    }

    private static LogicNode GetNode(string expr)
    {
        // A single token must parse as an integer and becomes a leaf; otherwise the first token
        // picks the operator and the remaining tokens are parsed recursively. An unrecognised
        // symbol or a wrong argument count for & or | prints a message and returns null.
        string[] items = Split(expr);
        if (items.Length > 0)
        {
            if (items.Length == 1)
            {
                int i;
                if (int.TryParse(items[0], out i))
                {
                    return new ValueNode(i);
                }
                else
                {
                    MonoBehaviour.print("Could not recognize symbol '" + items[0] + "'");
                    return null;
                }
            }
            else if (items[0] == "&")
            {
                if (items.Length != 3)
                {
                    MonoBehaviour.print("'&' expects 2 arguments, received " + (items.Length - 1));
                    return null;
                }
                return new AndNode(GetNode(items[1]), GetNode(items[2]));
            }
            else if (items[0] == "|")
            {
                if (items.Length != 3)
                {
                    MonoBehaviour.print("'|' expects 2 arguments, recieved " + (items.Length - 1));
                    return null;
                }
                return new OrNode(GetNode(items[1]), GetNode(items[2]));
            }
            else if (items[0] == "~")
            {
                if (items.Length != 2)
                {
                    MonoBehaviour.print("'~' expects 2 arguments, recieved " + (items.Length - 1));
                }
                return new NotNode(GetNode(items[1]));
            }
            else
            {
                MonoBehaviour.print("Cannot recognize symbol '" + items[0] + "'");
                return null;
            }
        }

        else
        {
            MonoBehaviour.print("Parsing error talk to Morgan sorry :(");
            return null;
        }
    }

    /// <summary>
    /// Collects the top-level tokens inside one pair of parentheses: a token starts after a '(' or
    /// space and ends at the next space or ')' at nesting depth 0, with para counting nested
    /// parentheses so "(| 1 2)" stays whole. For "(&amp; 0 1)" it returns ["&amp;", "0", "1"]. A
    /// string with no '(' or space yields no tokens and comes back as one item, which turns a bare
    /// "3" into a leaf.
    /// </summary>
    static string[] Split(string expr)
    {
        List<string> list = new List<string>();
        for (int i = 0; i < expr.Length; i++)
        {
            if (expr[i] == '(' || expr[i] == ' ')
            {
                int para = 0;
                for (int j = i + 1; j < expr.Length; j++)
                {
                    if (expr[j] == '(')
                    {
                        para++;
                    }
                    if (expr[j] == ')' || expr[j] == ' ')
                    {
                        if (para == 0)
                        {
                            list.Add(expr.Substring(i + 1, j - i - 1));
                            // Moving i to the delimiter makes it the start of the next token while
                            // the inner loop keeps scanning from there.
                            i = j;
                            continue;
                        }
                    }
                    if (expr[j] == ')')
                    {
                        para--;
                    }
                }
            }
        }
        if (list.Count == 0)
        {
            string[] items = new string[1];
            items[0] = expr;
            return items;
        }
        else
        {
            return list.ToArray();
        }
    }
}
