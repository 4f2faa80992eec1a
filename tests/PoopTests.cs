/*
 * Checks the prefix condition parser: each Poop is parsed from an expression of &, | and ~ over
 * aura indices and tested with Satisfied against Aura arrays. Malformed input must print a message
 * and leave a Poop whose Satisfied throws.
 */
using System;
using UnityEngine;
using Xunit;

public class PoopTests
{
    /// <summary>
    /// Makes one new Aura per flag, so index i in an expression reads auras[i].solved.
    /// </summary>
    static Aura[] Auras(params bool[] solved)
    {
        var auras = new Aura[solved.Length];
        for (int i = 0; i < solved.Length; i++)
        {
            auras[i] = new GameObject("Aura " + i).AddComponent<Aura>();
            auras[i].solved = solved[i];
        }
        return auras;
    }

    [Fact]
    public void AndNotHoldsExactlyWhenTheFirstIsSolvedAndTheSecondIsNot()
    {
        var poop = new Poop("(& 0 (~ 1))");
        Assert.True(poop.Satisfied(Auras(true, false)));
        Assert.False(poop.Satisfied(Auras(true, true)));
        Assert.False(poop.Satisfied(Auras(false, false)));
        Assert.False(poop.Satisfied(Auras(false, true)));
    }

    [Fact]
    public void OrHoldsWhenEitherSideHolds()
    {
        var poop = new Poop("(| 1 (& 0 2))");
        Assert.True(poop.Satisfied(Auras(false, true, false)));
        Assert.True(poop.Satisfied(Auras(true, false, true)));
        Assert.False(poop.Satisfied(Auras(true, false, false)));
    }

    [Fact]
    public void ParseErrorsPrintAndLeaveAConditionThatThrows()
    {
        // Covers an unknown token, an unknown operator, and too few and too many operands; the
        // output must contain the quoted token or the expected arity.
        foreach (var (expr, message) in new[] { ("x", "'x'"), ("(^ 0 1)", "'^'"), ("(& 0)", "'&' expects 2"), ("(| 0 1 0)", "'|' expects 2") })
        {
            Poop poop = null;
            Assert.Contains(message, Play.Output(() => poop = new Poop(expr)));
            Assert.Throws<NullReferenceException>(() => poop.Satisfied(Auras(true, true)));
        }
    }
}
