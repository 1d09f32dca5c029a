using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Holds the saved models by ID. The first call to instance finds the scene's manager, or makes one
/// when the scene has none, and loads each model from its file under persistentDataPath. The
/// manager survives scene loads, so every scene gets the same model instances.
/// </summary>
public class ModelManager : MonoBehaviour
{
    private Dictionary<string, SaveModel> models;
    private static ModelManager modelManager;

    // Models keep their data in private fields, so fields are written rather than properties.
    private static readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings
    {
        ContractResolver = new FieldContractResolver(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        Formatting = Formatting.Indented
    };

    public static ModelManager instance
    {
        get
        {
            if (!modelManager)
            {
                modelManager = FindObjectOfType(typeof(ModelManager)) as ModelManager;

                if (!modelManager)
                {
                    modelManager = new GameObject("ModelManager").AddComponent<ModelManager>();
                }

                modelManager.Init();
            }

            return modelManager;
        }
    }

    private void Init()
    {
        if (models == null)
        {
            models = new Dictionary<string, SaveModel>();
            LoadModel(OptionsModel.ID, new OptionsModel());
            LoadModel(GameOverModel.ID, new GameOverModel());
            LoadModel(PlayerInfoModel.ID, new PlayerInfoModel());
            LoadModel(ProgressionModel.ID, new ProgressionModel());
            LoadModel(GraphicsModel.ID, new GraphicsModel());
            LoadModel(KeyBindingModel.ID, new KeyBindingModel());
            DontDestroyOnLoad(gameObject);
        }
    }

    public SaveModel GetModel(string id)
    {
        SaveModel model = null;
        if (!models.TryGetValue(id, out model))
        {
            Debug.LogError("[ModelManager] No model with id " + id);
        }
        return model;
    }

    /// <summary>
    /// Writes every model to its own file, named after its ID.
    /// </summary>
    public void SaveData()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        foreach (KeyValuePair<string, SaveModel> entry in models)
        {
            File.WriteAllText(GetPath(entry.Key), JsonConvert.SerializeObject(entry.Value, serializerSettings));
        }
    }

    /// <summary>
    /// Keeps the fresh model when nothing is saved or the file can't be read. A save of another
    /// version is handed to the fresh model's UpgradeModel, which takes what it knows from it.
    /// </summary>
    private void LoadModel(string id, SaveModel freshModel)
    {
        models[id] = freshModel;

        string path = GetPath(id);
        if (!File.Exists(path))
        {
            return;
        }

        try
        {
            SaveModel savedModel = (SaveModel)JsonConvert.DeserializeObject(File.ReadAllText(path), freshModel.GetType(), serializerSettings);
            if (savedModel == null)
            {
                return;
            }

            if (savedModel.GetVersion() == freshModel.GetVersion())
            {
                models[id] = savedModel;
            }
            else
            {
                Debug.Log("[ModelManager] Upgrading " + id + " from version " + savedModel.GetVersion() + " to " + freshModel.GetVersion());
                freshModel.UpgradeModel(savedModel);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[ModelManager] Could not load " + path + ", using defaults: " + e.Message);
        }
    }

    private static string GetPath(string id)
    {
        return Path.Combine(Application.persistentDataPath, id + ".json");
    }

    /// <summary>
    /// Serialises every instance field, private ones and those of base classes included, and no
    /// properties.
    /// </summary>
    private class FieldContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> fields = new List<MemberInfo>();
            for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
            {
                fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            return fields;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }
}
