using UnityEngine;

// Short helpers.
public static class H
{
    // The asset Resources/<folder>/<name>.
    public static Object GetResource(string name, string folder)
    {
        return Resources.Load(folder + "/" + name);
    }
}
