using System;
using UnityEngine;

/// <summary>
/// Single shared choice of scene type that other scripts branch on.
/// </summary>
public class SceneType : Singleton<SceneType>
{
    // Тип сцены. В соответствии с типом в скриптах происходят изменения и скрипты работают по-разному
    public enum Type
    {
        ST_OBAMA,
        ST_EDWARD,
        ST_PUTIN
    }

    public Type sceneType;
}
