/*
 * Holds one named user-defined attribute of a single type (double, int or string) and writes it to
 * a part and the part's assembly. Unused slots hold sentinels: double.MinValue, int.MinValue and
 * an empty string. GetUDA builds an instance from three hashtables and returns null when nothing
 * matches. WriteUDA writes only the slots that differ from their sentinel, and CopyUDA calls it
 * only when the attribute is not null.
 */
using System.Collections;
using Tekla.Structures.Model;
using Tekla.Structures.Filtering;
using Tekla.Structures.Filtering.Categories;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Geometry3d;

namespace PribeVik
{
    /// <summary>
    /// Этот класс хранит и представляет информацию для UDA
    /// </summary>
    public class UserDefinedAttribute
    {
        public UserDefinedAttribute(string name, string value)
        {
            this.Name = name;
            this.ValueString = value;
            // These sentinels mark the int and double slots as unset, so WriteUDA skips them.
            this.ValueInt = int.MinValue;
            this.ValueDouble = double.MinValue;

        }
        public UserDefinedAttribute(string name, int value)
        {
            this.Name = name;
            this.ValueInt = value;
            this.ValueDouble = double.MinValue;
            this.ValueString = string.Empty;

        }
        public UserDefinedAttribute(string name, double value)
        {
            this.Name = name;
            this.ValueDouble = value;
            this.ValueInt = int.MinValue;
            this.ValueString = string.Empty;

        }

        public string Name { get; private set; }
        public double ValueDouble { get; private set; }
        public int ValueInt { get; private set; }
        public string ValueString { get; private set; }

        #region Функции

        /// <summary>
        /// A null uda is ignored, so GetUDA's result can be passed in without a check.
        /// </summary>
        public static void CopyUDA(UserDefinedAttribute uda, Tekla.Structures.Model.Part part)
        {
            if (uda != null)
            {
                uda.WriteUDA(part);
            }
        }

        /// <summary>
        /// The tables are checked in the order double, int, string. A name found in both the double
        /// and int tables becomes a double. An empty name, or one that is in no table, returns
        /// null. A null name passes the empty check, and Hashtable.ContainsKey then throws
        /// ArgumentNullException.
        /// </summary>
        public static UserDefinedAttribute GetUDA(string name, Hashtable intUDAs, Hashtable doubleUDAs, Hashtable stringUDAs)
        {
            UserDefinedAttribute uda = null;
            if (name != string.Empty)
            {
                if (doubleUDAs.ContainsKey(name))
                    uda = new UserDefinedAttribute(name, (double)doubleUDAs[name]);
                else if (intUDAs.ContainsKey(name))
                    uda = new UserDefinedAttribute(name, (int)intUDAs[name]);
                else if (stringUDAs.ContainsKey(name))
                    uda = new UserDefinedAttribute(name, (string)stringUDAs[name]);
            }

            return uda;
        }

        /// <summary>
        /// A real value equal to its sentinel is skipped. For example, an int attribute of
        /// int.MinValue or a string attribute of "" writes nothing.
        /// </summary>
        public void WriteUDA(Tekla.Structures.Model.Part part)
        {
            if (ValueDouble != double.MinValue)
            {
                part.SetUserProperty(Name,ValueDouble);
            }

            if (ValueString != string.Empty)
            {
                part.SetUserProperty(Name, ValueString);
            }

            if (ValueInt != int.MinValue)
            {
                part.SetUserProperty(Name, ValueInt);
            }

            // When the part belongs to an assembly, the same set value is also written to that
            // assembly.
            Assembly assembly = part.GetAssembly();

            if (assembly != null)
            {
                if (ValueDouble != double.MinValue)
                    assembly.SetUserProperty(Name, ValueDouble);
                if (ValueString != string.Empty)
                    assembly.SetUserProperty(Name, ValueString);
                if (ValueInt != int.MinValue)
                    assembly.SetUserProperty(Name, ValueInt);
            }
        }
        #endregion
    }
}
