/*
 * Checks whether the cards the player selected match a scripted list of expected cards.
 */
using System.Collections.Generic;
using ValviDor.Model;

public static class TutorialRules
{
    /// <summary>
    /// True only when the selection equals the expected list including duplicates: each selected
    /// card removes one copy, so selecting one 5 against [5,5] fails.
    /// </summary>
    public static bool SelectionMatchesExpected(UpCard[] cards, int[] expected) {
        List<int> newExpectedCards = new List<int>(expected);
        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i].bSelect)
            {
                bool ret = newExpectedCards.Remove((int)cards[i].ToServerCardCode());
                if (!ret) {
                    return false;
                }
            }
        }
        if (newExpectedCards.Count > 0) {
            return false;
        }
        return true;
    }
}
