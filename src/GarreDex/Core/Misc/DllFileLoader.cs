/*
 * Reads an embedded manifest resource of an assembly as text. Also declares a member-less
 * attribute that can be placed on most kinds of code element.
 */
using System;
using System.Reflection;
using System.IO;

namespace GarreDex.Core.Misc
{
    public static class DllFileLoader
    {
        public static string LoadTextFile(Assembly assembly, string fileName)
        {
            string result = "";

            // fileName must be the full manifest resource name. An unknown name gives a null
            // stream, and the StreamReader constructor then throws ArgumentNullException.
            using (Stream stream = assembly.GetManifestResourceStream(fileName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }

            return result;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Delegate | AttributeTargets.Interface)]
    public class GenerateRuntimeBindingsAttribute : Attribute
    {
        public GenerateRuntimeBindingsAttribute()
        {

        }
    }
}
