using System;
using System.IO;
using System.Linq;
using ValviDor.Model;
using ValviDor.Rules;
using ValviDor.Rules.Analyze;
using ValviDor.Rules.Common;
using Xunit;
using HintAdapter = ValviDor.Logic.Hint.Adapter;
using LogicFacade = ValviDor.Logic.Facade;

namespace ValviDor.Tests
{
    /// <summary>
    /// The card rules the table and the tutorial call, with hearts trump and 2 the trump rank
    /// unless a test says otherwise.
    /// </summary>
    public class RulesTests
    {
        const byte Heart = 2, Two = 2;

        /// <summary>Server codes from faces like "S5 HT rr RR" (suit S H C D, rank A 2-9 T J Q K).</summary>
        static int[] Codes(string faces)
        {
            return faces.Split(' ').Select(f => f == "rr" ? 14 : f == "RR" ? 15
                : ("SHCD".IndexOf(f[0]) + 1) << 4 | ("A23456789TJQK".IndexOf(f[1]) + 1)).ToArray();
        }

        static UpCard[] Cards(string faces)
        {
            return Codes(faces).Select(c => UpCardTools.ByteToCard((byte)c)).ToArray();
        }

        static string Faces(int[] codes)
        {
            return string.Join(" ", codes.Select(c => UpCardTools.ByteToCard((byte)c).ToString()));
        }

        static string Faces(System.Collections.Generic.IEnumerable<UpCard> cards)
        {
            return string.Join(" ", cards.Select(c => c.ToString()));
        }

        static string Forced(string lead, string hand)
        {
            int[] h = Codes(hand);
            bool[] flags = Adapter.Tip.Deal.Force(Codes(lead), h, Heart, Two);
            return Faces(h.Where((c, i) => flags[i]).ToArray());
        }

        static string Unable(string lead, string hand)
        {
            return Faces(Rules2.Adapter.UnableToChoose.Int(Codes(hand), Codes(lead), Heart, Two));
        }

        static HuanLeGameSo.TCMD_NOTIFY_GIVE_CARDS Play(int serverSeat, int nextSeat, string faces)
        {
            var play = new HuanLeGameSo.TCMD_NOTIFY_GIVE_CARDS { iWhogivethiscards = serverSeat, iWhoisonturn = nextSeat };
            int[] codes = Codes(faces);
            play.iCardnum = play.iM_realcardsnum = codes.Length;
            codes.CopyTo(play.m_cards, 0);
            codes.CopyTo(play.m_realcards, 0);
            return play;
        }

        [Fact]
        public void TheTableGreysForcesAndMarksTheKillThroughTheRules()
        {
            JobRun.Reset();
            var table = new UnityEngine.GameObject("Table");
            table.AddComponent<CardDataLogic>();
            table.AddComponent<CounterTimer>();
            PlaySceneData psd = table.AddComponent<PlaySceneData>();
            // Server seat 3 is this player (local seat 1); server seat 0 (local 2) leads.
            foreach (short seat in new short[] { 3, 0, 1, 2 })
            {
                PlayerDataMgr.Instance.AddUserEnterPlayer(new TSDKMessage.T2UMsgUserEnter
                {
                    playerUin = seat == 3 ? LocalStorage.Uin : 900u + (uint)seat, seatId = seat, Nick = new byte[64], HeadUrl = new byte[256]
                });
            }
            var game = new HuanLeGameSo.TCMD_NOTIFY_CURRENT_CARDINFO
            {
                dwGame_status = (int)HuanLeGameSo.GAME_STATUS.GS_GIVE, iTrumpshape = Heart, iTrumpNumber = Two, iM_playercardslenth = 3
            };
            for (int i = 0; i < 4; i++)
            {
                game.astCurRoundCards[i] = new HuanLeGameSo.CardInfo();
                game.astLastRoundCards[i] = new HuanLeGameSo.CardInfo();
            }
            Codes("S9 SK H4").CopyTo(game.m_playercards, 0);
            psd.NotifyCurrentCardInfo(game);

            // A spade pair led against two spades: both must go (the short timer), the heart is greyed.
            psd.NotifyGiveCards(Play(0, 3, "S5 S5"));
            Assert.True(psd.MyOnlyChoice);
            Assert.Equal("H4", Faces(psd.UnableToChoose));
            psd.NotifyGiveCards(Play(3, 2, "S9 SK"));
            Assert.Equal(2, psd.BigLocalSeatID);
            // The next seat trumps the spade lead: it takes the trick with a kill mark.
            psd.NotifyGiveCards(Play(2, 1, "H3 H3"));
            Assert.Equal(0, psd.BigLocalSeatID);
            Assert.Equal(1, psd.BeKilledNum);
        }

        [Fact]
        public void FollowingWithTheLedSuit()
        {
            // More spades than the lead: any spade, nothing else.
            Assert.Equal("", Forced("S5", "S3 S9 H4 CK"));
            Assert.Equal("H4 CK", Unable("S5", "S3 S9 H4 CK"));
            // Exactly as many spades as the lead: the one legal play, everything else greyed.
            Assert.Equal("S9 SK", Forced("S5 S5", "S9 SK H4"));
            Assert.Equal("H4", Unable("S5 S5", "S9 SK H4"));
            // A pair led and one pair held: the pair must follow.
            Assert.Equal("S9 S9", Forced("S5 S5", "S9 S9 SK S3 H4"));
            Assert.Equal("SK S3 H4", Unable("S5 S5", "S9 S9 SK S3 H4"));
            // The table pre-selects the forced cards on the hand's own objects.
            UpCard[] hand = Cards("S9 SK H4");
            int count;
            Facade.Deal.Tip.Force(Cards("S5 S5"), hand, Heart, Two, out count);
            Assert.Equal(2, count);
            Assert.Equal("S9 SK", Faces(hand.Where(c => c.bSelect)));
        }

        [Fact]
        public void FollowingShortOrWithoutTheLedSuit()
        {
            // Too few spades: they must all go, the rest is free.
            Assert.Equal("S9", Forced("S5 S5 S6 S6", "S9 H4 CK CQ"));
            Assert.Equal("", Unable("S5 S5 S6 S6", "S9 H4 CK CQ"));
            // No spades: anything may be played.
            Assert.Equal("", Forced("S5", "H4 CK"));
            Assert.Equal("", Unable("S5", "H4 CK"));
            Assert.False(Facade.Info.Include(Cards("H4 CK"), Heart, Two, Facade.Info.Shape(Cards("S5"), Heart, Two)));
        }

        [Fact]
        public void TrumpRankAndJokersAreTrump()
        {
            // The spade 2 is a trump rank card, so trumps must follow it and the spade king is out.
            Assert.Equal(AShape.Trump, Facade.Info.Shape(Cards("S2"), Heart, Two));
            Assert.Equal("SK", Unable("S2", "SK H5 C2 rr"));
            Assert.True(LogicFacade.IsTrump(Codes("H5 C2 rr RR"), Heart, Two));
            Assert.False(LogicFacade.IsTrump(Codes("H5 SA"), Heart, Two));
            // A trump beats the plain ace; a plain card of another suit never beats the lead.
            Assert.True(LogicFacade.DealCompare(Codes("SA"), Codes("H3"), Heart, Two) < 0);
            Assert.True(LogicFacade.DealCompare(Codes("S3"), Codes("CA"), Heart, Two) > 0);
            // Trump order: suit cards, off-suit trump rank, trump-suit trump rank, jokers.
            Assert.True(LogicFacade.DealCompare(Codes("HA"), Codes("S2"), Heart, Two) < 0);
            Assert.True(LogicFacade.DealCompare(Codes("S2"), Codes("H2"), Heart, Two) < 0);
            Assert.True(LogicFacade.DealCompare(Codes("S2"), Codes("C2"), Heart, Two) > 0);
            Assert.True(LogicFacade.DealCompare(Codes("H2"), Codes("rr"), Heart, Two) < 0);
            // Rank 14 is the ace: the ace of clubs is then trump.
            Assert.True(LogicFacade.IsTrump(Codes("CA")[0], Heart, 14));
        }

        [Fact]
        public void PairsAndTractors()
        {
            Assert.Equal(DealType.Single, Facade.Deal.Type(Cards("SA"), Heart, Two));
            Assert.Equal(DealType.Pair, Facade.Deal.Type(Cards("S5 S5"), Heart, Two));
            Assert.Equal(DealType.Deal_TwoPairs, Facade.Deal.Type(Cards("S6 S5 S5 S6"), Heart, Two));
            // The trump rank is skipped inside a suit: with 5 trump rank, 4-4-6-6 is linked.
            Assert.Equal(DealType.Deal_TwoPairs, Facade.Deal.Type(Cards("S4 S4 S6 S6"), Heart, 5));
            Assert.Equal(DealType.Deal_Shuairpai, Facade.Deal.Type(Cards("S5 S5 S7 S7"), Heart, Two));
            // Trump runs go ace, off-suit rank, trump-suit rank, small and big joker.
            Assert.Equal(DealType.Deal_TwoPairs, Facade.Deal.Type(Cards("C2 C2 H2 H2"), Heart, Two));
            Assert.Equal(DealType.Deal_TwoPairs, Facade.Deal.Type(Cards("HA HA S2 S2"), Heart, Two));
            Assert.Equal(DealType.Deal_TwoPairs, Facade.Deal.Type(Cards("rr rr RR RR"), Heart, Two));
            Assert.Equal(DealType.Deal_Shuairpai, Facade.Deal.Type(Cards("S2 S2 C2 C2"), Heart, Two));
            // A lead of two suits is not a play; a follow must match the lead's length.
            Assert.Equal(DealType.Error, Facade.Deal.Type(Cards("SA CA"), Heart, Two));
            Assert.Equal(DealType.Error, Facade.Deal.Type(Cards("S5 S5"), Cards("S9"), Heart, Two));
            Assert.Equal(DealType.Pair, Facade.Deal.Type(Cards("S5 S5"), Cards("S9 S9"), Heart, Two));
            // A pair beats a pair only with a higher pair; two singles never do.
            Assert.True(LogicFacade.DealCompare(Codes("S5 S5"), Codes("SK SK"), Heart, Two) < 0);
            Assert.True(LogicFacade.DealCompare(Codes("S5 S5"), Codes("SK SA"), Heart, Two) > 0);
            Assert.True(LogicFacade.DealCompare(Codes("S5 S5 S6 S6"), Codes("H3 H3 H4 H4"), Heart, Two) < 0);
            Assert.True(LogicFacade.DealCompare(Codes("S5 S5 S6 S6"), Codes("H3 H3 H5 H5"), Heart, Two) > 0);
        }

        [Fact]
        public void ThrowHoldsOrIsBeaten()
        {
            // A throw is a play of one suit in several patterns; the table shows it as a success.
            Assert.Equal(2, LogicFacade.Patterns(Codes("SA SA SK").Concat(new[] { 0, 0 }).ToArray(), Heart, Two).Count);
            Assert.Single(LogicFacade.Patterns(Codes("SK SK SA SA"), Heart, Two));
            // No lower spades beat it, nor a mixed play; trumps matching its form do.
            Assert.True(LogicFacade.DealCompare(Codes("SA SA SK"), Codes("SQ SQ SJ"), Heart, Two) > 0);
            Assert.True(LogicFacade.DealCompare(Codes("SA SA SK"), Codes("H3 H3 S4"), Heart, Two) > 0);
            Assert.True(LogicFacade.DealCompare(Codes("SA SA SK"), Codes("H3 H3 H4"), Heart, Two) < 0);
            Assert.True(LogicFacade.DealCompare(Codes("SA SA SK"), Codes("H3 H4 H5"), Heart, Two) > 0);
        }

        [Fact]
        public void KillAndReKill()
        {
            // Leader plays the spade king; an ace overtakes it, a trump kills, a higher trump
            // kills again, and the last seat has not played.
            DealsInfo deals = Facade.Table.Deals(new[] { Codes("SK"), Codes("SA"), Codes("H3"), null }, Heart, Two);
            Assert.Equal(3, deals.Deal.Length);
            Assert.Equal(DealType.Single, deals.Deal[0].Type);
            Assert.Equal(0, deals.Deal[1].Surpassing);
            Assert.False(deals.Deal[1].IsKill);
            Assert.Equal(1, deals.Deal[2].Surpassing);
            Assert.True(deals.Deal[2].IsKill);
            deals = Facade.Table.Deals(new[] { Codes("SK"), Codes("H3"), Codes("S4"), Codes("H5") }, Heart, Two);
            Assert.Equal(-1, deals.Deal[2].Surpassing);
            Assert.Equal(1, deals.Deal[3].Surpassing);
            Assert.True(deals.Deal[3].IsReKill);
            Assert.False(deals.Deal[3].IsKill);
            // Over-trumping a trump lead is neither.
            deals = Facade.Table.Deals(new[] { Codes("H3"), Codes("H5"), null, null }, Heart, Two);
            Assert.Equal(0, deals.Deal[1].Surpassing);
            Assert.False(deals.Deal[1].IsKill || deals.Deal[1].IsReKill);
        }

        [Fact]
        public void FiveTrumpCross()
        {
            UpCard[] hand = Cards("RR H5 C2 SA SK S3 CQ C7 C4 D9");
            UpCard[] trumps = Rules2.Adapter.GetCardsByShape.UpCard(hand, 0, Heart, Two);
            Assert.Equal("RR H5 C2", Faces(trumps));
            Assert.Same(hand[1], trumps[1]);
            // After receiving, the received cards lie face down and are not offered back.
            hand[9].isBackCard = true;
            UpCard[][] sets = Rules2.Adapter.FiveCrossReturn.UpCard(hand, 5, Heart, Two);
            Assert.Equal(new[] { "S3 SK SA C4 C7", "C4 C7 CQ S3 SK" }, sets.Select(s => Faces(s)));
            Assert.Same(hand[5], sets[0][0]);
        }

        [Fact]
        public void TutorialStepNeedsTheExpectedCards()
        {
            UpCard[] hand = Cards("S5 S5 H3");
            int[] expected = Codes("S5 S5");
            hand[0].bSelect = true;
            Assert.False(TutorialRules.SelectionMatchesExpected(hand, expected));
            hand[1].bSelect = true;
            Assert.True(TutorialRules.SelectionMatchesExpected(hand, expected));
            hand[2].bSelect = true;
            Assert.False(TutorialRules.SelectionMatchesExpected(hand, expected));
        }

        [Fact]
        public void HintsForLeadAndFollow()
        {
            var lead = HintAdapter.Hint_Lead_Multiple(Codes("H3 SK SA SA C4"), Heart, Two);
            Assert.Equal(new[] { "11 11", "1D", "34", "23" }, lead.Solution.Select(s => string.Join(" ", s)));
            // Following a pair: the weakest pair first, then the other pair.
            var follow = HintAdapter.Hint_Follow_Multiple(Codes("SK SK S9 S9 S3 H4"), Heart, Two, Codes("S5 S5"));
            Assert.Equal(new[] { "19 19", "1D 1D" }, follow.Solution.Select(s => string.Join(" ", s)));
            // No spades: kill with the lowest trump pair, or throw away the lowest cards.
            follow = HintAdapter.Hint_Follow_Multiple(Codes("H4 H4 H7 C3 C6"), Heart, Two, Codes("S5 S5"));
            Assert.Equal(new[] { "24 24", "33 36" }, follow.Solution.Select(s => string.Join(" ", s)));
        }

        // The two jokers keep their codes, 53 and 54, through a decode and an encode.
        [Fact]
        public void JokerCodesSurviveADecodeAndEncode()
        {
            CARD card = new CARD();
            Assert.Equal((char)53, card.CARD2char(card.char2CARD((char)53)));
            Assert.Equal((char)54, card.CARD2char(card.char2CARD((char)54)));
        }
    }
}
