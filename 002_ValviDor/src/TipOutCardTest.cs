/*
 * Selects cards in the hand as a play hint. OnEnable asks the Hint adapter for every candidate
 * play. Each StartTip call then selects the next candidate in turn, wrapping around at the end,
 * and refreshes the hand through MainGameViewController.
 */
using UnityEngine;
using System.Collections.Generic;
using ValviDor.Logic.Hint;
using ValviDor.Logic;

public class TipOutCardTest : MonoBehaviour {
    MainGameViewController mvc;
    ValviDor.Model.PlaySceneData psd;
    int currentSolutionId = 0;
    Solutions solutions;

    void Awake()
    {
        // Expects the controller two levels up the hierarchy, with PlaySceneData on the same
        // object.
        mvc = transform.parent.parent.GetComponent<MainGameViewController>();
        psd = mvc.GetComponent<ValviDor.Model.PlaySceneData>();
    }

    void OnEnable()
    {
        currentSolutionId = 0;

        byte level = (byte)psd.bankerTrumpNumber;
        // Folds the trump number into the range 1 to 13: 14 becomes 1, and both 13 and 26 become
        // 13.
        level = (level % 13) == 0 ? (byte)13 : (byte)(level % 13);
        // A whoIsFirst of 1 takes the lead hint; any other value takes the follow hint, which also
        // needs that seat's m_GetBigRealCards entry.
        if (psd.whoIsFirst == 1)
        {
            solutions = Adapter.Hint_Lead_Multiple(psd.GetMySelfCards(), (byte)psd.m_OrderShape, level);
        }
        else
        {
            try
            {
                solutions = Adapter.Hint_Follow_Multiple(psd.GetMySelfCards(), (byte)psd.m_OrderShape, level, psd.m_GetBigRealCards[psd.whoIsFirst]);
            }
            catch (System.Exception e)
            {
                Logger.Log("TipOutCardTest Exception:" + e.Message);
            }
        }

    }

	public void StartTip () {
        // Needs at least one solution, because Count is the divisor; with three solutions,
        // successive calls pick 0, 1, 2, 0.
        currentSolutionId = currentSolutionId % solutions.Solution.Count;
        List<Card> sol = solutions.Solution[currentSolutionId];
        currentSolutionId++;

        for (int i = 0; i < mvc.myCards.Length; i++)
        {
            mvc.myCards[i].bSelect = false;
        }
        for (int i = 0; i < sol.Count; i++)
        {
            Card card = sol[i];
            // Scans from the last hand card and skips cards already selected, so a solution
            // holding two identical cards selects two different hand cards.
            for (int w = mvc.myCards.Length - 1; w >= 0; w--)
            {
                ValviDor.Model.UpCard upCard = mvc.myCards[w];
                if (upCard.bSelect)
                    continue;
                if (card.IdenticalTo(upCard))
                {
                    upCard.bSelect = true;
                    break;
                }
            }
        }
		mvc.UpdateMyCardUI();
		mvc.CheckSelectLogic();
	}
}
