/*
 * Reflects on a private static method carrying two FunctionCategory attributes and prints each one
 * found.
 */
using System;
using System.Reflection;
using Ellelix.Scripting;

namespace Example
{
    /// <summary>
    /// 008: reads the function categories that a script method declares.
    /// </summary>
    static class FunctionCategoryExample
    {
        /// <summary>
        /// Two uses on one method compile only if FunctionCategoryAttribute allows multiple uses.
        /// </summary>
        [FunctionCategory("Control Flow")]
        [FunctionCategory("Math")]
        static void Sample() { }

        public static void Run()
        {
            // Sample is private and static, so GetMethod needs NonPublic and Static or it returns
            // null.
            var method = typeof(FunctionCategoryExample).GetMethod("Sample", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (FunctionCategoryAttribute category in method.GetCustomAttributes(typeof(FunctionCategoryAttribute), false))
                Console.WriteLine("Function category: {0}", category);
        }
    }
}
