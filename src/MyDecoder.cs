/*
 * Each public decoder parses the text through Decode into nested Hashtable and ArrayList values,
 * copies the fields its result type carries, and fills the shared status fields through FillState.
 * A reply whose top level is not an object becomes an empty Hashtable, so every lookup yields null
 * and bizSucc ends false.
 */
using System.Collections;
using LitJson;

/// <summary>
/// 服务器返回数据的解析器：对象转为 Hashtable，数组转为 ArrayList，数字转为 double
/// </summary>
public class MyDecoder
{
    public ReturnData JsonSimpleDecoder(string json)
    {
        Hashtable table = Decode(json);
        ReturnData data = new ReturnData();
        // The as cast gives null when obj is missing or is not an object.
        data.obj = table["obj"] as Hashtable;
        FillState(table, out data.bizSucc, out data.errCode, out data.errMsg);
        return data;
    }

    public BookListData BookListDecoder(string json)
    {
        Hashtable table = Decode(json);
        BookListData data = new BookListData();
        data.listObject = table["listObject"] as ArrayList;
        FillState(table, out data.bizSucc, out data.errCode, out data.errMsg);
        return data;
    }

    public SuccessData SuccessDecoder(string json)
    {
        Hashtable table = Decode(json);
        SuccessData data = new SuccessData();
        FillState(table, out data.bizSucc, out data.errCode, out data.errMsg);
        return data;
    }

    public PulisherData JsonPulisherDecoder(string json)
    {
        Hashtable table = Decode(json);
        PulisherData data = new PulisherData();
        data.obj = table["obj"] as Hashtable;
        data.listObject = table["listObject"] as ArrayList;
        FillState(table, out data.bizSucc, out data.errCode, out data.errMsg);
        return data;
    }

    private Hashtable Decode(string json)
    {
        return ToValue(JsonMapper.ToObject(json)) as Hashtable ?? new Hashtable();
    }

    private void FillState(Hashtable table, out bool bizSucc, out string errCode, out string errMsg)
    {
        // Only a JSON boolean true counts; a string "true" or the number 1 gives false.
        bizSucc = table["bizSucc"] is bool && (bool)table["bizSucc"];
        // Numbers arrive as double, so an errCode of 404 becomes 404.0 and prints as "404".
        errCode = table["errCode"] == null ? null : table["errCode"].ToString();
        errMsg = table["errMsg"] == null ? null : table["errMsg"].ToString();
    }

    private object ToValue(JsonData data)
    {
        if (data == null)
        {
            return null;
        }
        if (data.IsObject)
        {
            Hashtable table = new Hashtable();
            foreach (string key in data.Keys)
            {
                table[key] = ToValue(data[key]);
            }
            return table;
        }
        if (data.IsArray)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < data.Count; i++)
            {
                list.Add(ToValue(data[i]));
            }
            return list;
        }
        if (data.IsString)
        {
            return (string)data;
        }
        if (data.IsBoolean)
        {
            return (bool)data;
        }
        // Every kind of number ends as a boxed double, so readers of these tables must unbox with
        // (double), not (int).
        if (data.IsInt)
        {
            return (double)(int)data;
        }
        if (data.IsLong)
        {
            return (double)(long)data;
        }
        // The remaining number kind, a double, is returned as it is.
        return (double)data;
    }
}
