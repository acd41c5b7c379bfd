/*
 * Gives formatters to the old-layout types nested inside the version migrators, so data in an
 * earlier shape can be read back as those types. Each class name joins the migrator and the nested
 * type with an underscore, which keeps nested types from different migrators apart.
 */
namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public sealed class VersionFourMigrator_SphereInfoOldFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.SphereInfoOld>
    {
    }

    public sealed class VersionFourMigrator_IslandObjectStateOldFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionFourMigrator.IslandObjectStateOld>
    {
    }

    public sealed class VersionOneMigrator_WithDurabilitySerializedItemFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>
    {
    }

    public sealed class VersionOneMigrator_EquipmentModuleStateOldFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.EquipmentModuleStateOld>
    {
    }
}
