/*
 * Holds one Parameter element's Name and Value attributes as strings.
 */
namespace COM.XmlOperate
{
    public class T2ParaModel
    {
        public string Name;
        public string Value;
    }
}
