// Replacement for JSONTemplates of the JSONObject JSON library (not available here): Vector3 to and from
// {"x":..,"y":..,"z":..}.
using UnityEngine;

public static class JSONTemplates
{
    public static JSONObject FromVector3(Vector3 v)
    {
        JSONObject vdata = new JSONObject(JSONObject.Type.OBJECT);
        vdata.AddField("x", v.x);
        vdata.AddField("y", v.y);
        vdata.AddField("z", v.z);
        return vdata;
    }

    public static Vector3 ToVector3(JSONObject obj)
    {
        float x = 0f;
        float y = 0f;
        float z = 0f;
        obj.GetField(ref x, "x");
        obj.GetField(ref y, "y");
        obj.GetField(ref z, "z");
        return new Vector3(x, y, z);
    }
}
