/*
 * Gives table models a Serialize method that uses reflection to list the names of the runtime
 * type's public instance properties, including inherited ones. It returns null instead of an empty
 * list when there are none.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FendaRio.DB.model
{
    public class AbstractTable
    {
        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public virtual List<string> Serialize()
        {
            Type t = this.GetType();
            PropertyInfo[] props = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            if (props.Length > 0)
            {
                List<string> Coloumns = new List<string>();
                foreach (PropertyInfo Coloumn in props)
                {
                    Coloumns.Add(Coloumn.Name);
                }
                return Coloumns;
            }
            return null;
        }
    }
}
