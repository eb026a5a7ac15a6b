/*
 * Reads HumanReadableAttribute labels from enum fields by reflection, either for one value or as
 * Name/Value rows for list binding. It also turns a list of objects into a one-table DataSet
 * shaped by the element type's public properties.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Jalsano.Framework.Utils
{
    /// <summary>The text that lists show for an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HumanReadableAttribute : Attribute
    {
        public string Text { get; private set; }

        public HumanReadableAttribute(string text)
        {
            Text = text;
        }
    }

    public static class EnumToHumanReadable
    {
        public static string StringFor(Enum value)
        {
            // A number that names no member, such as (Quarter)7, has the ToString "7", finds no
            // field and is returned as "7".
            FieldInfo field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (HumanReadableAttribute)field.GetCustomAttribute(typeof(HumanReadableAttribute));
            // Quarter.Quarter2 gives "Q2"; FormType.Form26 has no attribute and gives "Form26".
            return attribute == null ? value.ToString() : attribute.Text;
        }
    }

    public static class EnumConvertor
    {
        /// <summary>One row (Name, Value) per enum member that carries the attribute, in declaration order.</summary>
        public static DataTable ToDataTable(Type enumType, Type attributeType)
        {
            var table = new DataTable(enumType.Name);
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Value", typeof(int));
            // Public static fields are exactly the enum members; this leaves out the instance
            // field that holds the value.
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // If attributeType is not HumanReadableAttribute, the cast gives null for every
                // member and the table stays empty.
                var attribute = field.GetCustomAttribute(attributeType) as HumanReadableAttribute;
                if (attribute != null)
                {
                    table.Rows.Add(attribute.Text, Convert.ToInt32(field.GetValue(null)));
                }
            }
            return table;
        }
    }

    public static class ListConvertor
    {
        /// <summary>A DataSet whose one table has a column per public property of the element type and a row per item.</summary>
        public static DataSet ConvertToDataSet(Type elementType, IEnumerable items)
        {
            PropertyInfo[] properties = elementType.GetProperties();
            var table = new DataTable(elementType.Name);
            foreach (PropertyInfo property in properties)
            {
                // Nullable types are unwrapped because a DataColumn cannot have a Nullable type;
                // null values go in as DBNull.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                table.Columns.Add(property.Name, type);
            }
            foreach (object item in items)
            {
                // Values are taken in the same property order as the columns; an empty list leaves
                // a table with columns and no rows.
                table.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            }
            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }
    }
}
