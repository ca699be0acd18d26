/*
 * Numeric codes 0 to 3 for single, multi-choice, handwrite and race practice.
 */
namespace FendaRio.Protocol
{
    //互动练习类型
    public enum PRACTICE_TYPE
    {
        SINGLE = 0,
        MULTICHOICE = 1,
        HANDWRITE = 2,
        RACE = 3
    }
}
