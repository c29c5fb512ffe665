/*
 * Static helpers for hand cards held as UpCard arrays. SortCards looks up each card's level and
 * kind in a table, orders the hand and marks where each kind group ends. The other helpers select,
 * count, append and compare cards, or convert a card to and from one byte. Every helper that
 * builds a result array fills it with copies made by CopyUpCard.
 */
using System;
using ValviDor.Model;
public class UpCardTools {
	public static UpCard[] SortCards(int[][][] m_lvl, UpCard[] originalCards) {
		if (originalCards == null) {
			return null;
		}
		for (int i = 0; i < originalCards.Length; i++) {
			try {
				// The table is indexed by shape, then number, and its entries hold level at [0]
				// and kind at [1]. If a lookup throws, that card keeps its previous level and
				// kind.
				originalCards[i].m_Level = (byte) m_lvl[(int) originalCards[i].m_Shape][(int) originalCards[i].m_Number][0];
				originalCards[i].m_Kind = (byte) m_lvl[(int) originalCards[i].m_Shape][(int) originalCards[i].m_Number][1];
			} catch (Exception) {
			}
		}
		// A one-card hand returns here, after levels are set, and its isTheLastOfOneKind flag is
		// not reset.
		if (originalCards.Length == 1) return originalCards;
		UpCard t;
		for (int i = 1; i < originalCards.Length; i++) {
			// The target order is kind ascending, then level descending, then shape ascending.
			// Setting i to 0 restarts the scan at 1 after each swap, which makes this a slow but
			// complete bubble sort. For example, kinds [1,0] are swapped to [0,1].
			if (originalCards[i - 1].m_Kind > originalCards[i].m_Kind || ((originalCards[i - 1].m_Kind == originalCards[i].m_Kind) && ((originalCards[i - 1].m_Level < originalCards[i].m_Level) || ((originalCards[i - 1].m_Level == originalCards[i].m_Level) && (originalCards[i - 1].m_Shape > originalCards[i].m_Shape))))) {
				// Swapping stores copies, so after sorting the array holds new UpCard objects
				// rather than the caller's originals.
				t = CopyUpCard(originalCards[i - 1]);
				originalCards[i - 1] = CopyUpCard(originalCards[i]);
				originalCards[i] = t;
				i = 0;
			}
		}
		for (int i = 0; i < originalCards.Length; i++) {
			originalCards[i].isTheLastOfOneKind = false;
		}
		int currentKind = 0;
		UpCard currentCard = null;
		UpCard lastCard = null;
		// The flag is set on the last card before each change of kind. For kinds [0,0,1,1,2],
		// indexes 1 and 3 are flagged, and the final card is never flagged.
		for (int i = 0; i < originalCards.Length; i++) {
			currentCard = originalCards[i];
			if (i == 0) {
				currentKind = currentCard.m_Kind;
			} else {
				if (currentCard.m_Kind != currentKind) {
					currentKind = currentCard.m_Kind;
					lastCard.isTheLastOfOneKind = true;
				}
			}
			lastCard = currentCard;
		}
		return originalCards;
	}
	/// <summary>
	/// 获取选中的牌
	/// </summary>
	/// <returns>The selecting card.</returns>
	/// <param name="selectingCards">Selecting cards.</param>
	public static UpCard[] GetSelectingCard(UpCard[] selectingCards) {
		if (selectingCards == null) {
			return null;
		}
		int count = 0;
		for (int i = 0; i < selectingCards.Length; i++) {
			if (selectingCards[i].bSelect) {
				count++;
			}
		}
		// When no card is selected the result is null, not an empty array.
		if (count == 0) {
			return null;
		} else {
			UpCard[] cards = new UpCard[count];
			count = 0;
			for (int i = 0; i < selectingCards.Length; i++) {
				if (selectingCards[i].bSelect) {
					cards[count++] = CopyUpCard(selectingCards[i]);
				}
			}
			return cards;
		}
	}

	/// <summary>
	/// 获取被选择的牌数
	/// </summary>
	/// <returns>The select number.</returns>
	/// <param name="selectingCards">Selecting cards.</param>
	public static int GetSelectNum(UpCard[] selectingCards) {
		int count = 0;
		if (selectingCards == null || selectingCards.Length == 0) {
			return 0;
		} else {
			for (int i = 0; i < selectingCards.Length; i++) {
				if (selectingCards[i].bSelect) {
					count++;
				}
			}
		}
		return count;
	}

	public static UpCard[] AddNewInCards(UpCard newCard, UpCard[] originalCard) {
		if (newCard == null) {
			// A null newCard returns the same array, not a copy.
			return originalCard;
		}
		int length  = originalCard == null ? 1 : originalCard.Length + 1;
		UpCard[] result = new UpCard[length];
		result[length - 1] = CopyUpCard(newCard);
		if (length - 1 > 0) {
			for (int i = 0; i < length - 1; i++) {
				result[i] = CopyUpCard(originalCard[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// The comparison is by position and uses only shape and number, so the same cards in a
	/// different order count as different.
	/// </summary>
	public static bool CompareUpCard(UpCard[] cardA, UpCard[] cardB) {
		if (cardA.Length != cardB.Length) {
			return false;
		} else {
			int count = cardA.Length;
			for (int i = 0; i < count; i++) {
				if (cardA[i].m_Shape != cardB[i].m_Shape || cardA[i].m_Number != cardB[i].m_Number) {
					return false;
				}
			}
			return true;
		}
	}

	public static int CardToByte(UpCard card) {
		// Shape goes in the high four bits and number in the low four bits. For example, shape 2
		// and number 13 give 32 | 13 = 45.
		return card.m_Shape<< 4 | card.m_Number;
	}

	public static UpCard ByteToCard(byte byteCard) {
		UpCard card = new UpCard();
		byte shape = (byte) ((byteCard >> 4) & 0x0f);
		byte num = (byte) (byteCard & 0x0f);
		//空牌
		if (shape == 0 && num == 0) {
			card.m_Shape = 0;
			card.m_Number = 0;
		} else if (shape > 4) {
			card = null;
		} else if (shape == 0) {
			if (num != 14 && num != 15) {
				card = null;
			} else {
				card.m_Shape = shape;
				card.m_Number = num;
			}
		} else {
			if (num < 1 || num > 13) {
				card = null;
			} else {
				card.m_Shape = shape;
				card.m_Number = num;
			}
		}
		if (card != null) {
			var c = new ValviDor.Model.CARD();
			c.shape = card.m_Shape;
			c.number = card.m_Number;
			card.changeX = 0;
			card.changeY = 0;
		}
		return card;
	}

    private static UpCard CopyUpCard(UpCard init)
    {
        if (init == null)
        {
            return null;
        }
        // Only the fields listed here are copied. Any other field, such as index, bHover or
        // Disabled, is left as a fresh UpCard has it.
        return new UpCard
        {
            m_Kind = init.m_Kind,
            m_Level = init.m_Level,
            isTheLastOfOneKind = init.isTheLastOfOneKind,
            m_Shape = init.m_Shape,
            m_Number = init.m_Number,
            bSelect = init.bSelect,
            isBackCard = init.isBackCard,
            isForce = init.isForce,
            isFocused = init.isFocused,
            offsetX = init.offsetX,
            changeX = init.changeX,
            changeY = init.changeY,
            offsetV = init.offsetV,
            id = init.id
        };
    }
}
