// Stand-in for the XmlSaver helper (the scripts only construct it).
public class XmlSaver
{
}
