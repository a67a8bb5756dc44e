namespace Lanmeria.Libs.Utils
{
    /// <summary>
    /// Class that is derived of a Dictionairy to create an key:value string aggregation
    /// </summary>
    public sealed class DBParamHashList : Hashlist
    {
        public DBParamHashList()
        {
        }

        /// <summary>
        /// Get an element from the list array indexed
        /// </summary>
        /// <param name="Key">String-value of the ket element</param>
        public new object this[string Key]
        {

            get
            {
                return base[Key];
            }
        }

        /// <summary>
        ///  Get an element from the list array indexed
        /// </summary>
        /// <param name="Index">Integer-value of the list element (FIFO)</param>
        public new object this[int Index]
        {

            get
            {
                return base[Index];
            }
        }
    }
}
