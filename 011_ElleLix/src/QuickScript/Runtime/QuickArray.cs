/*
 * Builds a rank-1 to rank-3 array of ExternalReference and fills each element with a new reference
 * that carries index -1 and the given exchange. For any other rank the array is still created, but
 * it is left unfilled, so its elements stay null.
 */
namespace ElleLix.QuickScript.Runtime
{
	using System;
    using ElleLix.Scripting;

	public class QuickArray
	{
        public static object BuildIndirectArray(IScriptExchange scriptExchange, params int[] dimensions)
        {
            Array   array = Array.CreateInstance(typeof(ExternalReference), dimensions);
            int     i, j;

            // Array.SetValue takes one index per dimension, so each rank needs its own nested
            // loop; for example, dimensions {2,3} give 6 filled elements.
            switch (dimensions.Length)
            {
                case 1:
                    for (i = 0; i < dimensions[0]; ++i)
                    {
                        array.SetValue(new ExternalReference(-1, scriptExchange), i);
                    }
                    break;

                case 2:
                    for (i = 0; i < dimensions[0]; ++i)
                    for (j = 0; j < dimensions[1]; ++j)
                    {
                        array.SetValue(new ExternalReference(-1, scriptExchange), i, j);
                    }
                    break;

                case 3:
                    for (i = 0; i < dimensions[0]; ++i)
                    for (j = 0; j < dimensions[1]; ++j)
						for (int k = 0; k < dimensions[2]; ++k)
                        {
                            array.SetValue(new ExternalReference(-1, scriptExchange), i, j, k);
                        }
                    break;
            }

            return array;
        }
	}
}
