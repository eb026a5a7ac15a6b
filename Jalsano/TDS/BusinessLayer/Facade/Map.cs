/*
 * Maps DataTable rows onto new objects by reflection. List maps every row, and First maps only the
 * first row or returns null for an empty table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    /// <summary>Fills a business object from a row: each property takes the column of its name (any case), if there is one.</summary>
    internal static class Map
    {
        public static T To<T>(DataRow row) where T : new()
        {
            var item = new T();
            // Properties with no setter or no matching column keep the value the constructor gave
            // them.
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && row.Table.Columns.Contains(p.Name)))
            {
                object value = row[property.Name];
                Type type = property.PropertyType;
                if (value == DBNull.Value)
                {
                    // A NULL DateTime gets Common.DefaultDate, which Date turns back into NULL
                    // when it is used as a parameter again. Other value types get their default,
                    // such as 0 or false.
                    value = type == typeof(DateTime) ? Common.DefaultDate : (type == typeof(string) ? null : (type.IsValueType ? Activator.CreateInstance(type) : null));
                }
                else if (type.IsEnum)
                {
                    value = Enum.ToObject(type, Convert.ToInt32(value));
                }
                else if (type == typeof(char))
                {
                    // A char takes the text's first character, and an empty text gives '\0'.
                    value = Convert.ToString(value).FirstOrDefault();
                }
                else
                {
                    value = Convert.ChangeType(value, type);
                }
                property.SetValue(item, value);
            }
            return item;
        }

        public static List<T> List<T>(DataTable table) where T : new()
        {
            return table.Rows.Cast<DataRow>().Select(To<T>).ToList();
        }

        public static T First<T>(DataTable table) where T : class, new()
        {
            return table.Rows.Count == 0 ? null : To<T>(table.Rows[0]);
        }
    }
}
