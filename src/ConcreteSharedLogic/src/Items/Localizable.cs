/*
 * Builds localization keys from Id by appending "_key" for the name and "_description" for the
 * description.
 */
namespace ConcreteSharedLogic.src.Items {
    public class Localizable {
        public string Id;

        public string GetNameKey() {
            return Id + "_key";
        }

        public string GetDescriptionKey() {
            return Id + "_description";
        }
    }
}
