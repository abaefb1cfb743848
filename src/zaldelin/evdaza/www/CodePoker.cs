/*
 * Numbers all 54 cards so that a card's suit and rank come back by integer arithmetic: suit is
 * value / 100 and rank is value % 100. For example, POKER_HEART_Q = 212 gives suit 2 and rank 12.
 * The integer value also names the card's sprite: UiPoker loads Sprites/poker_212 for that card.
 * POKER_NONE, 0, lies outside every suit.
 */
namespace zaldelin.evdaza.www
{
    /// <summary>
    /// 扑克编码: suit x 100 + rank; spade 1, heart 2, club 3, box 4 with ranks 1-13, the jokers in
    /// suit 5 with ranks 16 and 17
    /// </summary>
    public enum CodePoker
    {
        POKER_NONE = 0,

        POKER_SPADE_1 = 101,
        POKER_SPADE_2 = 102,
        POKER_SPADE_3 = 103,
        POKER_SPADE_4 = 104,
        POKER_SPADE_5 = 105,
        POKER_SPADE_6 = 106,
        POKER_SPADE_7 = 107,
        POKER_SPADE_8 = 108,
        POKER_SPADE_9 = 109,
        POKER_SPADE_10 = 110,
        POKER_SPADE_J = 111,
        POKER_SPADE_Q = 112,
        POKER_SPADE_K = 113,

        POKER_HEART_1 = 201,
        POKER_HEART_2 = 202,
        POKER_HEART_3 = 203,
        POKER_HEART_4 = 204,
        POKER_HEART_5 = 205,
        POKER_HEART_6 = 206,
        POKER_HEART_7 = 207,
        POKER_HEART_8 = 208,
        POKER_HEART_9 = 209,
        POKER_HEART_10 = 210,
        POKER_HEART_J = 211,
        POKER_HEART_Q = 212,
        POKER_HEART_K = 213,

        POKER_CLUB_1 = 301,
        POKER_CLUB_2 = 302,
        POKER_CLUB_3 = 303,
        POKER_CLUB_4 = 304,
        POKER_CLUB_5 = 305,
        POKER_CLUB_6 = 306,
        POKER_CLUB_7 = 307,
        POKER_CLUB_8 = 308,
        POKER_CLUB_9 = 309,
        POKER_CLUB_10 = 310,
        POKER_CLUB_J = 311,
        POKER_CLUB_Q = 312,
        POKER_CLUB_K = 313,

        POKER_BOX_1 = 401,
        POKER_BOX_2 = 402,
        POKER_BOX_3 = 403,
        POKER_BOX_4 = 404,
        POKER_BOX_5 = 405,
        POKER_BOX_6 = 406,
        POKER_BOX_7 = 407,
        POKER_BOX_8 = 408,
        POKER_BOX_9 = 409,
        POKER_BOX_10 = 410,
        POKER_BOX_J = 411,
        POKER_BOX_Q = 412,
        POKER_BOX_K = 413,

        /// <summary>
        /// The jokers skip ranks 14 and 15, so by value % 100 alone they rank above every suited
        /// card, whose ranks stop at 13.
        /// </summary>
        POKER_JOKER_SMALL = 516,
        POKER_JOKER_BIG = 517,
    }
}
