/*
 * Internal H5 exam type; None, with value 0, is its only member.
 */
namespace FendaRio.Protocol.H5
{
    enum ExamType
    {
        None = 0,
    }
}
