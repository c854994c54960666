/*
 * Marker attributes that tag code with string keys; their constructors keep no value, so the keys
 * live only in the attribute metadata.
 */
namespace NatSuite.Recorders.Internal {

    using System;

    public sealed class DocAttribute : Attribute {
        public DocAttribute (string descriptionKey) { }
        public DocAttribute (string summaryKey, string descriptionKey) { }
    }

    public sealed class CodeAttribute : Attribute {
        public CodeAttribute (string key) { }
    }

    public sealed class RefAttribute : Attribute {
        public RefAttribute (params string[] keys) { }
    }
}
