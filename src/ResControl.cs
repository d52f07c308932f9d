/*
 * A node in a tree of resource control definitions. It holds its own images, typed properties and
 * named sub-controls. An image missing locally is looked up in the inherited control if there is
 * one, otherwise in the parent, and finally in the resource root. Sub-controls can be registered
 * by ID only, with a null value, and bound later by AttachLinkedSubControls, which searches the
 * parents' trees and then the resource's controls. The nested ResControlEditor writes ID, bounds,
 * parent, inheritance, images, properties and sub-controls directly into a node while it is being
 * built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib
{
    public sealed class ResControl
    {
        private PSResource res_;
        private ResControl parent_;

        /// <summary>
        /// Created lazily by AddImage; null means the node has no images of its own.
        /// </summary>
        Dictionary<string, ImageElement> images_;
        /// <summary>
        /// A null value marks a linked ID that is still waiting for AttachLinkedSubControls.
        /// </summary>
        Dictionary<string, ResControl> subCtrls_ = new Dictionary<string, ResControl>();
        ResProperty props_ = new ResProperty();
        /// <summary>
        /// The inherited control, consulted after this node's own images and sub-controls.
        /// </summary>
        ResControl super_;

        internal ResControl(PSResource res, ResControl parent)
        {
            res_ = res;
            parent_ = parent;
        }

        public ResControl InheritControl { get { return super_; } }
        public string ID { get; private set; }
        public ResControl Parent { get { return parent_; } }
        public Rectangle Bounds { get; private set; }

        public bool HasImage(string name)
        {
            return TryGetImage(name) != null;
        }

        public ImageElement GetImage(string name)
        {
            ImageElement ie;
            // Unlike TryGetImage, this throws ResourceException instead of returning null.
            if ((ie = TryGetImage(name)) == null) throw new ResourceException("image '{0}' not founded in '{1}'", name, this.ID);
            return ie;
        }

        public ImageElement[] GetImages(params string[] names)
        {
            return GetImages(names, true);
        }

        /// <summary>
        /// The result has the same length and order as names; with throwOnNotFound false, missing
        /// names give null entries, which PSSliderBar indexes by position.
        /// </summary>
        public ImageElement[] GetImages(string[] names, bool throwOnNotFound)
        {
            List<ImageElement> imgs = new List<ImageElement>(names.Length);
            ImageElement ie;
            foreach(string name in names)
            {
                if ((ie = TryGetImage(name)) != null) imgs.Add(ie);
                else
                {
                    if (throwOnNotFound) throw new ResourceException("image '{0}' not founded in '{1}'", name, this.ID); 
                    else { imgs.Add(null); }
                }
            }
            return imgs.ToArray();
        }

        public ImageElement TryGetImage(string name)
        {
            if (images_ != null)
                if (images_.ContainsKey(name)) return images_[name];

            // When an inherited control exists, this node's parent is skipped: the search
            // continues through super_'s own chain (its super, then its parent, then the
            // resource).
            if (super_ != null) return super_.TryGetImage(name);
            if (parent_ != null) return parent_.TryGetImage(name);

            // res level
            return res_.TryGetImage(name);
        }

        public ResProperty Props { get { return props_; } }

        public ResControl[] GetSubControls()
        {
            // Own sub-controls come first, then inherited ones. Unresolved links appear as null
            // entries, and an ID defined at both levels appears twice.
            List<ResControl> lst = new List<ResControl>();
            if (subCtrls_ != null)
            {
                lst.AddRange(subCtrls_.Values);
            }
            if (super_ != null)
            {
                lst.AddRange(super_.GetSubControls());
            }

            return lst.ToArray();
        }

        public ResControl GetSubControl(string id)
        {

            // Matches on each control's ID and skips null values, so links that have not been
            // attached are not found here.
            if (id != null && subCtrls_ != null)
            {
                foreach (ResControl rc in subCtrls_.Values)
                    if (rc != null && rc.ID == id) return rc;
            }

            if (super_ != null)
            {
                // Falls back to the inherited control only when no match was found on this node.
                return super_.GetSubControl(id);
            }

            return null;
        }

        /// <summary>
        /// Must run after the whole tree is built. Each null entry is resolved from the nearest
        /// ancestor that has a matching sub-control, otherwise from the resource's controls, and an
        /// unresolved ID throws. The method recurses only into sub-controls defined directly here,
        /// not into the linked ones.
        /// </summary>
        internal void AttachLinkedSubControls()
        {
            if (subCtrls_ != null)
            {
                List<string> unsetCtrls = new List<string>();
                List<ResControl> sets = new List<ResControl>();

                // Keys are collected first because assigning into subCtrls_ while enumerating it
                // would throw.
                foreach(KeyValuePair<string, ResControl> pair in subCtrls_)
                {
                    if (pair.Value == null) unsetCtrls.Add(pair.Key);
                    else sets.Add(pair.Value);
                }

                foreach(string ctrlID in unsetCtrls)
                {
                    // The search starts at the parent, not at this node.
                    ResControl rc = parent_;
                    bool found = false;

                    // 親ツリーにあるかをチェック
                    while (rc != null)
                    {
                        ResControl rrc;
                        if ((rrc = rc.GetSubControl(ctrlID)) != null)
                        {
                            subCtrls_[ctrlID] = rrc;
                            found = true;
                            break;
                        }
                        rc = rc.Parent;
                    }
                    if (found) continue;

                    // resファイルのリソースにあるかをチェック
                    ResControl orc = res_.GetControl(ctrlID);

                    if (orc == null) throw new ResourceException("linked-control not found '{0}' of '{1}'", ctrlID, this.ID);
                    subCtrls_[ctrlID] = orc;
                }

                foreach(ResControl ctrl in sets)
                {
                    ctrl.AttachLinkedSubControls();
                }
            }
        }

        public sealed class ResControlEditor
        {
            private ResControl target_;

            internal ResControlEditor(ResControl rc)
            {
                target_ = rc;
            }

            public ResControl Target { get { return target_; } }

            public ResControl InheritControl { get { return target_.super_; } set { target_.super_ = value; } }
            public string ID { get { return target_.ID; } set { target_.ID = value; } }
            public ResControl Parent { get { return target_.parent_; } set { target_.parent_ = value; } }
            public Rectangle Bounds { get { return target_.Bounds; } set { target_.Bounds = value; } }

            public void AddImage(string id, ImageElement ie)
            {
                if (target_.images_ == null) target_.images_ = new Dictionary<string, ImageElement>();
                // Dictionary.Add throws on a duplicate id.
                target_.images_.Add(id, ie);
            }

            public bool HasImage(string name)
            {
                return target_.HasImage(name);
            }

            public ImageElement GetImage(string name)
            {
                return target_.GetImage(name);
            }

            public ImageElement[] GetImages(string[] name)
            {
                return target_.GetImages(name);
            }

            public ImageElement TryGetImage(string name)
            {
                return target_.TryGetImage(name);
            }

            public ResProperty Props { get { return target_.props_; } set { target_.props_ = value; } }

            internal void AddProperty(string name, PropertyType type, object value)
            {
                target_.props_.AddProperty(name, type, value);
            }

            public void AddSubControl(string resId)
            {
                if (target_.subCtrls_ == null) target_.subCtrls_ = new Dictionary<string, ResControl>();
                // Uses the indexer, so re-adding an ID overwrites the entry, including replacing a
                // defined control with an unresolved link.
                target_.subCtrls_[resId] = null;
            }

            public void AddSubControl(ResControl rc)
            {
                if (target_.subCtrls_ == null) target_.subCtrls_ = new Dictionary<string, ResControl>();
                // Keyed by rc.ID at the time of the call, so the ID must be set first; a null ID
                // makes the dictionary throw.
                target_.subCtrls_[rc.ID] = rc;
            }

            public ResControl GetSubControl(string id)
            {
                return target_.GetSubControl(id);
            }

        }
    }
}
