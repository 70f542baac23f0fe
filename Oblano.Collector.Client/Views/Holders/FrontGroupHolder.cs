/*
 * Wraps a front-system product group as a node in a tree of groups and carries its Exportable
 * flag. When the check command fires for a group, its current Exportable value is pushed to every
 * descendant. Each group touched is reported to the server through
 * ClientContext.Remote.Export.SetGroupExportable.
 */
using System;
using System.Linq;
using Oblano.Shared.Contracts.Data.Resto;
using System.Collections.ObjectModel;

namespace Oblano.Collector.Client.Views.Holders
{
    /// <summary>
    /// Холдер группы с товарами из фронт-системы
    /// </summary>
    class FrontGroupHolder : HierarchicalHolder<FrontGroupEntity, FrontGroupHolder>
    {
        #region Fields

        /// <summary>
        /// Built from a static handler, so the group it acts on arrives as the command parameter,
        /// not through this instance.
        /// </summary>
        private RelayCommand _entitycheckedCommand = new RelayCommand(OnItemChecked);

        #endregion

        #region Construct and init

        public FrontGroupHolder(FrontGroupEntity obj) : base(obj)
        {
        }

        #endregion

        internal FrontGroupHolder Parent { get; set; }

        internal ObservableCollection<FrontProductHolder> Products { get; set; } = new ObservableCollection<FrontProductHolder>();

        public String Name => Entity.Name;

        public bool Exportable
        {
            get => Entity.Exportable;
            set => SetProperty(value, (o, d) => d.Exportable = o, nameof(Exportable));
        }

        public RelayCommand OnGroupEntityChecked { get => _entitycheckedCommand; set => SetProperty(ref _entitycheckedCommand, value); }

        private static void OnItemChecked(object obj)
        {
            if (obj is FrontGroupHolder context)
            {
                SetTreeExportable(context, context.Exportable);
            }
        }

        private static void SetTreeExportable(FrontGroupHolder holder, bool state = false, bool processDown = true)
        {
            holder.Exportable = state;

            // The upward walk runs only when not pushing down and the new state is true; ancestors
            // are then marked exportable and reported, one level per call.
            if (holder.Parent != null && holder.Exportable && !processDown)
            {
                SetTreeExportable(holder.Parent, holder.Exportable, false);
            }

            if (processDown)
            {
                holder.Items.ToList().ForEach(x =>
                {
                    SetTreeDown(x, state);
                });
            }

            ClientContext.Remote.Export.SetGroupExportable(holder.Entity.Id, state);
        }

        private static void SetTreeDown(FrontGroupHolder holder, bool state)
        {
            holder.Exportable = state;

            // The walk is depth-first and post-order, so children are updated and reported before
            // the node itself. For A containing B containing C, the server calls run C, B, then A.
            holder.Items.ToList().ForEach(x =>
            {
                SetTreeDown(x, state);
            });

            ClientContext.Remote.Export.SetGroupExportable(holder.Entity.Id, state);
        }
    }
}
