/*
 * Persistent holder for project-wide data: starting resources, animator controllers, animal data
 * tables and two lazily created objects. BastionInitData is taken from a fresh instance of the
 * referenced holder on first access and then cached. The lookup methods scan their arrays linearly
 * by Id.
 */
using UnityEngine;
using UnityEngine.Events;

public class ProjectDataHolder : DontDestroyOnLoadStaticTagFinderObject
{
    public RuntimeAnimatorControllers RuntimeAnimatorControllers;

    [SerializeField]
    private StartingResourcesData _startingResourcesData;

    [SerializeField]
    private BastionInitDataHolder _bastionInitDataRef;
    /// <summary>
    /// Filled on the first read of BastionInitData and reused afterwards.
    /// </summary>
    private BastionInitData _bastionInitData;

    [SerializeField]
    private LongLivingObjectsHolder _longLivingObjectsHolder;
    LongLivingObjectsHolder _longLivingObjectsHolderInstance;

    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType { get { return DontDestroyOnLoadStaticTagFinderObjectType.ProjectDataHolder; } }

    public StartingResourcesData StartingResourcesData { get { return _startingResourcesData; } }

    public BastionInitData BastionInitData
    {
        get
        {
            if (_bastionInitData == null)
            {
                _bastionInitData = Instantiate(_bastionInitDataRef).BastionInitData;
            }
            return _bastionInitData;
        }
    }

    /// <summary>
    /// Prefers a LongLivingObjectsHolder already present in the scene and instantiates the prefab
    /// only when none is found, caching whichever is used.
    /// </summary>
    public LongLivingObjectsHolder LongLivingObjectsHolder
    {
        get
        {
            if(_longLivingObjectsHolderInstance == null)
            {
                _longLivingObjectsHolderInstance = FindObjectOfType<LongLivingObjectsHolder>();
            }
            return _longLivingObjectsHolderInstance ?? (_longLivingObjectsHolderInstance = Instantiate(_longLivingObjectsHolder));
        }
    }

    public AnimalDataHolder[] AnimalDataHolders;

    public AnimalTypeDataHolder[] AnimalTypeDataHolders;

    /// <summary>
    /// Returns the first entry with a matching Id, or null when none matches.
    /// </summary>
    public AnimalDataHolder GetAnimalDataHolder(int id)
    {
        for (int i = 0; i < AnimalDataHolders.Length; i++)
        {
            if(AnimalDataHolders[i].Id == id)
            {
                return AnimalDataHolders[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same linear Id scan as GetAnimalDataHolder, over the type table.
    /// </summary>
    public AnimalTypeDataHolder GetAnimalTypeDataHolders(int id)
    {
        for (int i = 0; i < AnimalTypeDataHolders.Length; i++)
        {
            if(AnimalTypeDataHolders[i].Id == id)
            {
                return AnimalTypeDataHolders[i];
            }
        }
        return null;
    }
}
