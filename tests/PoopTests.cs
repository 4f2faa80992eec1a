using UnityEngine;
using Xunit;

public class PoopTests
{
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
}
