// Project namespaces that the Theater and Water files and GeneratorHandleController import while
// using nothing from them. Each holds one placeholder so the imports resolve.
// Inside a namespace Assets.Scripts.Managers.* the simple name EventManager means the namespace
// below, not the hub class; write global::EventManager there.

namespace Assets.Scripts.Managers.EventManager
{
    internal static class ManagersEventManagerNamespace
    {
    }
}

namespace Assets.Scripts.Managers.Model
{
    internal static class ManagersModelNamespace
    {
    }
}

namespace Assets.Scripts.Models
{
    internal static class ModelsNamespace
    {
    }
}
