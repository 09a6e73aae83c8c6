/*
 * Packs a database plan ID and a stub flag into one long: the ID is shifted left one bit and the
 * low bit marks a stub.
 */
namespace NewBL
{
    public class NewBL_PlanID
    {
        public NewBL_PlanID()
        {
        }

        public long CreateID(long _db_ID, bool _stub = false)
        {
            // Example: database ID 5 as a stub gives (5 << 1) + 1 = 11; GetDbID(11) returns 5 and
            // IsStub(11) is true.
            return (_db_ID << 1) + (_stub ? 1 : 0);
        }

        public long GetDbID(long _bl_ID)
        {
            return _bl_ID >> 1;
        }

        public bool IsStub(long _bl_ID)
        {
            return (_bl_ID & 1) == 1;
        }
    }
}
