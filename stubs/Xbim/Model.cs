// Stand-in for Xbim (IfcStore, transactions, instance collection) written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Step21;

namespace Xbim.Common
{
    public interface IPersistEntity { int EntityLabel { get; } IModel Model { get; } }
    public interface IModel { IEntityCollection Instances { get; } ITransaction BeginTransaction(string name = null); }
    public interface ITransaction : IDisposable { void Commit(); }
    public enum ProjectUnits { SIUnitsUK }

    public interface IEntityCollection : IEnumerable<IPersistEntity>
    {
        T New<T>() where T : IPersistEntity, new();
        T New<T>(Action<T> init) where T : IPersistEntity, new();
        IEnumerable<T> OfType<T>();
    }

    /// <summary>The instances of one model in creation order; labels count up from 1.</summary>
    public class EntityCollection : IEntityCollection
    {
        internal readonly List<StepEntity> Items = new List<StepEntity>();
        private readonly IModel model;
        private int lastLabel;
        public EntityCollection(IModel model) { this.model = model; }
        public int Count => Items.Count;
        public T New<T>() where T : IPersistEntity, new() => New<T>(null);
        public T New<T>(Action<T> init) where T : IPersistEntity, new()
        {
            var entity = new T();
            // Nothing here checks for an open transaction, so instances can be created at any
            // time; Xbim throws when a model is changed outside a transaction.
            if (entity is StepEntity e) { e.Attach(model, ++lastLabel); Items.Add(e); }
            init?.Invoke(entity);
            return entity;
        }
        public IEnumerable<T> OfType<T>() => Items.OfType<T>();
        /// <summary>Drops the instances created after the first count; labels are not reused.</summary>
        internal void RemoveFrom(int count) => Items.RemoveRange(count, Items.Count - count);
        public IEnumerator<IPersistEntity> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A transaction over the instance collection: disposed without Commit it removes the instances it created.</summary>
    public class Transaction : ITransaction
    {
        private readonly EntityCollection instances;
        private readonly int start;
        private bool done;
        /// <summary>
        /// Rolling back only removes the instances created since the transaction began; property
        /// changes made to older instances stay, whereas an Xbim rollback undoes those too.
        /// </summary>
        public Transaction(EntityCollection instances) { this.instances = instances; start = instances.Count; }
        public void Commit() => done = true;
        public void Dispose() { if (!done) instances.RemoveFrom(start); done = true; }
    }
}

namespace Xbim.Common.Step21
{
    public enum XbimSchemaVersion { Ifc4 }
}

namespace Xbim.IO
{
    public enum XbimStoreType { InMemoryModel }
    public enum StorageType { Ifc }
}

namespace Xbim.Ifc
{
    using Xbim.Common;
    using Xbim.IO;

    public class XbimEditorCredentials
    {
        public string ApplicationDevelopersName { get; set; }
        public string ApplicationFullName { get; set; }
        public string ApplicationIdentifier { get; set; }
        public string ApplicationVersion { get; set; }
        public string EditorsFamilyName { get; set; }
        public string EditorsGivenName { get; set; }
        public string EditorsOrganisationName { get; set; }
    }

    /// <summary>An in-memory IFC model that writes itself as IFC-SPF (ISO 10303-21) text.</summary>
    public class IfcStore : IModel, IDisposable
    {
        private readonly EntityCollection instances;
        private readonly XbimEditorCredentials editor;
        public IEntityCollection Instances => instances;
        private IfcStore(XbimEditorCredentials editor) { instances = new EntityCollection(this); this.editor = editor; }
        public static IfcStore Create(XbimEditorCredentials editorDetails, XbimSchemaVersion schema, XbimStoreType storageType)
        {
            // The schema and storage type arguments are ignored here, unlike Xbim, which builds a
            // model of the schema and store type asked for.
            return new IfcStore(editorDetails);
        }
        public ITransaction BeginTransaction(string name = null) => new Transaction(instances);
        /// <summary>Writes all instances to the file as IFC-SPF, whatever the extension.</summary>
        public void SaveAs(string fileName, StorageType? format = null, Action<int, object> progress = null) =>
            System.IO.File.WriteAllText(fileName, StepWriter.Write(instances.Items, fileName, editor), new System.Text.UTF8Encoding(false));
        public void Dispose() { }
    }
}
