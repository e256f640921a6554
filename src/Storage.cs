using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Saves game data and a version record with BinaryFormatter and loads them back, turning old save
/// formats into GameData_v3. The version file is written from the saved bytes, and on load it is
/// read and passed to Version.set before the save file is checked with Version.exists. Save-file
/// objects are converted by trying GameData_v3 first, then GameData_v2 and GameData_v1, and each
/// failed cast is logged.
/// </summary>
public class Storage
{
    private const int UNIQUE_ID = 1;

    static String readFile(String fileName)
    {
        using FileStream file = File.OpenRead(fileName);
        String result = Util.ToString(file);
        file.Close();

        return result;
    }

    public static void save(Object gameData, String saveFile, String versionFile)
    {
        save(saveFile, gameData);
        // The version record is built from the file just written, so the game data has to be saved
        // first.
        save(versionFile, Version.store(readFile(saveFile)));
    }

    public static void save(String fileName, Object data)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        using FileStream file = File.OpenWrite(fileName);
        formatter.Serialize(file, data);
        file.Close();
    }

    public static Version.GameData_v3 load(string saveFile, string versionFile)
    {
        Version.GameData_v3 result = null;

        // load version
        GameManager.VersionData_v1 version = new GameManager.VersionData_v1();
        // Zero version used when the version file is missing or cannot be read.
        version.major = 0;
        version.minor = 0;
        version.build = 0;

        if (File.Exists(versionFile))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using FileStream file = File.OpenRead(versionFile);
            try
            {
                object loadData = formatter.Deserialize(file);
                version = (GameManager.VersionData_v1)loadData;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            file.Close();
        }

        // Called whether or not the version file loaded, so Version always holds a value before
        // the save file is checked.
        Version.set(version);

        if (File.Exists(saveFile) && Version.exists(readFile(saveFile)))
        {
            using FileStream file = File.OpenRead(saveFile);
            BinaryFormatter formatter = new BinaryFormatter();
            object loadData = formatter.Deserialize(file);

            try
            {
                // Each cast is tried only while result is still null, so the first format that
                // fits wins.
                result = (Version.GameData_v3)loadData;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }

            if (result == null)
            {
                try
                {
                    result = migrate((GameManager.GameData_v2)loadData);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }

            if (result == null)
            {
                try
                {
                    result = migrate((GameManager.GameData_v1)loadData);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }

            file.Close();
        }

        // Null when the save file is missing, fails Version.exists, or matches none of the three
        // types.
        return result;
    }

    /// <summary>
    /// Returns false and overwrites l with 1 and n with the whole seconds since startup when
    /// Version.equals rejects the id. In either case it sets GameManager.a_s from whether
    /// Version.exists accepts n.
    /// </summary>
    public static bool isConsistent(Version.GameData_v3 gameData)
    {
        bool result = true;

        if (!Version.equals(gameData.id))
        {
            gameData.l = 1;
            gameData.n = (int)UnityEngine.Time.realtimeSinceStartup;
           
            result = false;
        }

        GameManager.a_s = !Version.exists(gameData.n);
        return result;
    }

    private static Version.GameData_v3 migrate(GameManager.GameData_v1 inData)
    {
        Version.GameData_v3 result = new Version.GameData_v3();

        result.nO = inData.nO;
        result.tO = inData.tO;
        result.b = inData.b;
        result.s = inData.s;

        // A new array of the same length is filled element by element from cO.
        result.c0 = new int[inData.cO.Length];
        for (int i = 0; i < inData.cO.Length; i++)
        {
            result.c0[i] = inData.cO[i];
        }

        result.l = inData.l;
        result.maxS = inData.maxS;
        result.maxH = inData.maxH;

        result.id = inData.id;
        result.n = inData.n;
        // gpgs and cal get fixed values here instead of being copied from the input.
        result.gpgs = true;
        result.cal = 0;

        return result;
    }

    private static Version.GameData_v3 migrate(GameManager.GameData_v2 inData)
    {
        Version.GameData_v3 result = new Version.GameData_v3();

        result.nO = inData.nO;
        result.tO = inData.tO;
        result.b = inData.b;
        result.s = inData.s;

        for (int i = 0; i < inData.cO.Length; i++)
        {
            result.c0[i] = inData.cO[i];
        }

        result.l = inData.l;
        result.maxS = inData.maxS;
        result.maxH = inData.maxH;

        result.id = inData.id;
        result.n = inData.n;
        // Unlike the v1 path, gpgs comes from the input; cal is still reset to 0.
        result.gpgs = inData.gpgs;
        result.cal = 0;

        return result;
    }
}
