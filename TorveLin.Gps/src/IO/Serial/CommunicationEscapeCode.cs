/*
 * Maps serial escape function names to explicit unsigned values; 7 is left unassigned.
 */
namespace TorveLin.IO.Serial
{
	internal enum CommunicationEscapeCode : uint
	{
        SETXOFF = 1,
        SETXON = 2,
        SETRTS = 3,
        CLRRTS = 4,
        SETDTR = 5,
        CLRDTR = 6,

        SETBREAK = 8,
        CLRBREAK = 9,
        SETIR = 10,
        CLRIR = 11
	}
}
