/*
 * Holds two public strings, a column name and its value, without behavior.
 */
using System;

namespace COM.XmlOperate
{
    public class MyColumn
    {
        public String colName;
        public String colValue;
    }
}
