/*
 * Declares one sealed MessagePack formatter class for each of these ConcreteSharedLogic.Modules
 * types. Each class derives from DynamicFormatter for its type and adds no members, so all reading
 * and writing is done by DynamicFormatter. These classes only fix the generic argument, which
 * gives every type a formatter with its own name. The global:: prefix is required because this
 * namespace itself contains ConcreteSharedLogic.Modules. Without it, the type names would resolve
 * under MessagePack.Formatters rather than the game's own namespace.
 */
namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    /// <summary>
    /// Nothing is overridden, so each class behaves exactly like DynamicFormatter with its type
    /// argument fixed. Singular and plural types, such as BuildContainer and BuildContainers, each
    /// get a separate class.
    /// </summary>
    public sealed class BuildContainerFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.BuildContainer>
    {
    }

    public sealed class BuildContainersFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.BuildContainers>
    {
    }

    public sealed class EnergyFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.Energy>
    {
    }

    public sealed class ExampleStateFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.ExampleState>
    {
    }

    public sealed class ExperienceFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.Experience>
    {
    }

    public sealed class FurnitureContainerFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.FurnitureContainer>
    {
    }

    public sealed class FurnitureContainersFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.FurnitureContainers>
    {
    }

    public sealed class RegionFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.Region>
    {
    }

    public sealed class GlobalMapRegionModuleObjFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.GlobalMapRegionModuleObj>
    {
    }

    public sealed class MailObjectFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.MailObject>
    {
    }

    public sealed class MailStorageObjectFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.MailStorageObject>
    {
    }

    public sealed class PlayerStatsFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.PlayerStats>
    {
    }

    public sealed class QuestContainerObjFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.QuestContainerObj>
    {
    }

    public sealed class QuestContainerFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.QuestContainer>
    {
    }

    public sealed class RaftTravelPositionsFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.RaftTravelPositions>
    {
    }

    public sealed class RandomGenIslandFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.RandomGenIsland>
    {
    }

    public sealed class RandomIslandsFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.RandomIslands>
    {
    }

    public sealed class SpecialOfferFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.SpecialOffer>
    {
    }

    public sealed class SpecialOfferObjectFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.SpecialOfferObject>
    {
    }

    public sealed class TimeStorageFormatter : DynamicFormatter<global::ConcreteSharedLogic.Modules.TimeStorage>
    {
    }
}
