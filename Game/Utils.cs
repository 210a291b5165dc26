using System;
using UnityEngine;

/// <summary>
/// Кастомные утилиты
/// </summary>
public class Utils : MonoBehaviour
{
    /// <summary>
    /// Получить дочерний объект по имени
    /// </summary>
    public static GameObject GetChildByName(GameObject root, string name, bool isCheckInChildren = true)
    {
        // Depth-first search that returns the first match, or null when nothing matches or root
        // has no children.
        GameObject obj = null;

        for (int i = 0, count = root.transform.childCount; i < count; i++)
        {
            GameObject child = root.transform.GetChild(i).gameObject;

            if (child.name == name)
            {
                obj = child;
                break;
            }
            else if (isCheckInChildren)
            {
                // The break below stops at the first hit in a subtree, so earlier siblings'
                // descendants win over later siblings.
                obj = Utils.GetChildByName(child, name, isCheckInChildren);
                if (obj != null) break;
            }
        }

        return obj;
    }

    /// <summary>
    /// Получить путь к папке StreamingAsset в зависимости от платформы
    /// </summary>
    public static string GetStreamingAssets()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return Application.dataPath + "/Raw/";
            case RuntimePlatform.Android:
                // On Android the assets sit inside the APK, so this is a jar URL and needs WWW,
                // not file IO.
                return "jar:file://" + Application.dataPath + "!/assets/";
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXPlayer:
                return Application.dataPath + "/StreamingAssets/";
        }

        // Any other platform falls back to the desktop layout.
        return Application.dataPath + "/StreamingAssets/";
    }
	
    /// <summary>
    /// Повернуть decal в нужном направлении
    /// </summary>
    /// <param name="vec">направление</param>
    /// <param name="angle">угол в радианах</param>
    public static Vector3 RotateVector(Vector3 vec, float angle)
    {
        Vector3 decalDir = vec;

        // 2D rotation in the XY plane, counterclockwise for positive angles; z is kept. For
        // example, (1,0,z) at pi/2 gives (0,1,z).
        decalDir.x = vec.x * Mathf.Cos(angle) - vec.y * Mathf.Sin(angle);
        decalDir.y = vec.x * Mathf.Sin(angle) + vec.y * Mathf.Cos(angle);

        return decalDir;
    }

    /// <summary>
    /// Получить процентное соотношение в диапозоне
    /// </summary>
    public static float RelPrecent(float min, float max)
    {
        // Growth of max over min in percent, for example min 50 and max 75 give 50. A min of zero
        // divides by zero.
        return (max - min) / min * 100;
    }

    public static float ValuePrecent(float val, float precent)
    {
        // Reduces val by the given percent, for example val 200 and percent 25 give 150.
        return val - val / 100.0f * precent;
    }
	
    /// <summary>
    /// Вывести текст с большей буквы
    /// </summary>
    public static string ConvertCapitalWord(string source)
    {
        // Lowercases everything after the first letter, for example "hELLO" gives "Hello". An
        // empty or null source throws.
        string s = source.ToLower();
        string b = s.Substring(0, 1);
        b = b.ToUpper();
        s = b + s.Remove(0, 1);

        return s;
    }
}
