/*
 * Base for saved models. Subclasses set the version, and the upgrade hook does nothing unless
 * overridden.
 */
using System;
[Serializable]
public abstract class SaveModel
{
    protected int version;

    public int GetVersion()
    {
        return version;
    }

    public virtual void UpgradeModel(SaveModel oldVersion)
    {
    }
}
