/*
 * Reward scope, image flags and edge directions for rewards; the directions are numbered 0 to 3
 * clockwise starting from LEFT.
 */
namespace FendaRio.views.Reward
{
    public enum RewardType
    {
        Personal,       //个人单独奖励
        All             //全班奖励
    }
    public enum ImgFlag
    {
        GRAY = 0,
        RED = 1,
        TOPBG = 2,
        BOTTOMBG = 3
    }
    public enum ImgDirection
    {
        LEFT = 0,
        TOP= 1,
        RIGHT = 2,
        BOTTOM = 3
    }
}
