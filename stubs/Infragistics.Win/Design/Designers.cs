// Stand-in for Infragistics' Infragistics.Win.Design designer bases (UltraParentControlDesigner,
// UltraActionListBase, ControlPropertyTypeConverter), written from the callers: Visual Studio designer support
// built on System.Design's parent control designer and smart-tag action lists.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Infragistics.Win.Design
{
    public class UltraParentControlDesigner : ParentControlDesigner
    {
    }

    /// <summary>A smart-tag list of a component's properties and methods; values go through the designer's
    /// property descriptors, so changes are undoable and serialized.</summary>
    public abstract class UltraActionListBase<T> : DesignerActionList where T : class, IComponent
    {
        protected UltraActionListBase(T product) : base(product) { Product = product; }

        public T Product { get; private set; }

        protected abstract void CreateActionItems(DesignerActionItemCollection actionItems);

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            var items = new DesignerActionItemCollection();
            CreateActionItems(items);
            return items;
        }

        protected void AddActionPropertyItem(DesignerActionItemCollection actionItems, string memberName, string displayName, string category)
        {
            actionItems.Add(new DesignerActionPropertyItem(memberName, displayName, category));
        }

        protected void AddActionMethodItem(DesignerActionItemCollection actionItems, DesignerActionList actionList, string memberName, string displayName)
        {
            actionItems.Add(new DesignerActionMethodItem(actionList, memberName, displayName, true));
        }

        protected void AddActionMethodItem(DesignerActionItemCollection actionItems, DesignerActionList actionList, string memberName, string displayName, string category, string description)
        {
            actionItems.Add(new DesignerActionMethodItem(actionList, memberName, displayName, category, description, true));
        }

        protected PropertyDescriptor GetPropertyDescriptor(string name)
        {
            return TypeDescriptor.GetProperties(Product)[name];
        }

        protected TValue GetValueTypeValue<TValue>(string name) where TValue : struct
        {
            return (TValue)GetPropertyDescriptor(name).GetValue(Product);
        }

        protected TValue GetReferenceTypeValue<TValue>(string name) where TValue : class
        {
            return GetPropertyDescriptor(name).GetValue(Product) as TValue;
        }

        protected void SetValue(string name, object value)
        {
            GetPropertyDescriptor(name).SetValue(Product, value);
        }

        protected void RefreshSmartTagPanel()
        {
            var service = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            if (service != null) service.Refresh(Product);
        }
    }

    /// <summary>Offers the controls of the design surface for a property of type Control.</summary>
    public class ControlPropertyTypeConverter : ReferenceConverter
    {
        public ControlPropertyTypeConverter() : base(typeof(Control)) { }
    }
}
