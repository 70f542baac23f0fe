/*
 * Loads the catalog from the remote Catalog service into a tree of group holders, plus a flat list
 * of product holders for one group at a time. Init must run first, because it captures the
 * application dispatcher and every received item is added through it. Exportable flags flow back
 * to the remote Export service. A group's new flag is pushed to all its descendants and, when
 * true, to its ancestors. A product set to true also marks its ancestor groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Oblano.Collector.Client.Views;
using Oblano.Collector.Client.Views.Holders;
using Oblano.Shared.Contracts.Data.Resto;

namespace Oblano.Collector.Client.Common.Controllers
{
    internal class EntityAssortmentController : Controller
    {
        public override async void Init(IStateNotifier notifier) {
            Dispatcher = Application.Current.Dispatcher;
            await Update();
        }

        public override async void Init() {
            Dispatcher = Application.Current.Dispatcher;
            await Update();
        }

        /// <summary>
        /// Clears GroupSource, then adds each top-level group with its subgroups and products built
        /// recursively. A failure is reported through App.OnError, and the groups added before it
        /// stay in place.
        /// </summary>
        internal async Task Update() {
            GroupSource.Clear();
            try {
                foreach (var entity in await ClientContext.Remote.Catalog.GetCatalogStructure()) {
                    OnGroupReceived(entity);
                }
            } catch (Exception ex) {
                App.OnError(ex, "Ошибка загрузки каталога");
            }
        }

        /// <summary>
        /// The continuation runs even when the fetch faults. Reading Result then throws, Unwrap
        /// carries that exception into the awaited task, and the catch below reports it.
        /// </summary>
        internal async Task Update(Guid groupId) {
            ProductSource.Clear();
            try {
                await ClientContext.Remote.Catalog.GetCategoryContent(groupId)
                    .ContinueWith(OnGroupStructureTaskComplete).Unwrap();
            } catch (Exception ex) {
                App.OnError(ex, "Ошибка загрузки товаров");
            }
        }

        internal async Task Update(FrontGroupHolder groupHolder) {
            await Update(groupHolder.Entity.Id);
        }

        private async Task OnGroupStructureTaskComplete(
            Task<IEnumerable<FrontProductEntity>> obj) {
            if (obj.IsCompleted) {
                foreach (var entity in obj.Result) {
                    OnProductReceived(entity);
                }
            }
        }

        private Task OnStructureTaskCompleted(Task<IEnumerable<FrontGroupEntity>> task) {
            if (task.IsCompleted) {
                foreach (var entity in task.Result) {
                    OnGroupReceived(entity);
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Invoke blocks until the add has run on the dispatcher thread, so items keep their
        /// arrival order. With no dispatcher, nothing is added.
        /// </summary>
        private void OnProductReceived(FrontProductEntity item) {
            if (Dispatcher != null) {
                Dispatcher.Invoke(() => {
                    // Products are parented to SelectedGroup as it is when they arrive, not to the
                    // requested group, so SelectedGroup should be set before calling Update(Guid).
                    ProductSource.Add(CreateHolder(item, SelectedGroup));
                });
            }
        }

        private void OnGroupReceived(FrontGroupEntity item) {
            if (Dispatcher != null) {
                Dispatcher.Invoke(() => {
                    GroupSource.Add(CreateHolder(item));
                });
            }
        }

        /// <summary>
        /// Missing Products or Groups lists become empty collections, which ProcessExportableDown
        /// iterates without null checks. Only group holders get the check command; product holders
        /// report changes through PropertyChanged.
        /// </summary>
        private FrontGroupHolder CreateHolder(
            FrontGroupEntity frontGroup, FrontGroupHolder parent = null) {
            var result = new FrontGroupHolder(frontGroup) {
                Parent = parent,
            };

            result.OnGroupEntityChecked = new RelayCommand(OnProductGroupItemExportableChanged);
            result.Products =
                new ObservableCollection<FrontProductHolder>(frontGroup.Products?.Select(
                    x => CreateHolder(x, result)) ?? Enumerable.Empty<FrontProductHolder>());
            result.Items =
                new ObservableCollection<FrontGroupHolder>(frontGroup.Groups?.Select(
                    x => CreateHolder(x, result)) ?? Enumerable.Empty<FrontGroupHolder>());
            return result;
        }

        private void OnProductChangeTrxComplete(
            IEnumerable<FrontProductEntity> products, bool exportableState) {
            foreach (var item in products) {
                ClientContext.Remote.Export.SetProductExportable(item.Id, exportableState);
            }
        }

        private void OnGroupsChangeTrxComplete(IEnumerable<FrontGroupEntity> products,
            bool exportableState) {
            foreach (var item in products) {
                ClientContext.Remote.Export.SetGroupExportable(item.Id, exportableState);
            }
        }

        /// <summary>
        /// Example: checking group B under A, where B holds product P, sends P, then B, A and B
        /// again, since both passes collect B. Unchecking B sends P, then B twice, and leaves A
        /// unchanged.
        /// </summary>
        private void OnProductGroupItemExportableChanged(object obj) {
            if (obj is FrontGroupHolder groupHolder) {
                var productChanges = new List<FrontProductEntity>();
                var groupChanges = new List<FrontGroupEntity>();

                ProcessExportableUp(groupHolder, groupHolder.Exportable, groupChanges);
                ProcessExportableDown(groupHolder, groupHolder.Exportable, productChanges, groupChanges);

                OnProductChangeTrxComplete(productChanges, groupHolder.Exportable);
                OnGroupsChangeTrxComplete(groupChanges, groupHolder.Exportable);
            }
        }

        /// <summary>
        /// Only a true flag propagates, marking every ancestor group of the product; clearing a
        /// product leaves its groups as they are.
        /// </summary>
        private void ProcessExportableProduct(FrontProductHolder frontProduct, bool state=true) {
            if(state) {
                var groupChanges = new List<FrontGroupEntity>();

                ProcessExportableUp(frontProduct.Group, frontProduct.Exportable, groupChanges);
                OnGroupsChangeTrxComplete(groupChanges, state);
            }
        }

        /// <summary>
        /// Walks toward the root, setting and collecting each group on the way. With state false
        /// the walk stops after the first group.
        /// </summary>
        private void ProcessExportableUp(FrontGroupHolder frontGroup, 
            bool state = true, ICollection<FrontGroupEntity> changes=null) {
            if (frontGroup == null) {
                return;
            }

            if(changes != null) {
                changes.Add(frontGroup.Entity);
            }

            frontGroup.Exportable = state;

            if (frontGroup.Parent != null & state) {
                ProcessExportableUp(frontGroup.Parent, state, changes);
            }
        }

        /// <summary>
        /// Sets the flag on the group, then on its direct products, then on each subgroup
        /// recursively, appending entities in that order. The only caller passes both lists.
        /// </summary>
        private void ProcessExportableDown(FrontGroupHolder frontGroup,
            bool state = true, ICollection<FrontProductEntity> productChanges=null, 
            ICollection<FrontGroupEntity> groupChanges=null) {
            frontGroup.Exportable = state;
            groupChanges.Add(frontGroup.Entity);

            productChanges = productChanges ?? new List<FrontProductEntity>();
            groupChanges = groupChanges ?? new List<FrontGroupEntity>();

            foreach (var frontProduct in frontGroup.Products) {
                frontProduct.Exportable = state;
                productChanges.Add(frontProduct.Entity);
            }
            foreach (var item in frontGroup.Items) {
                ProcessExportableDown(item, state, productChanges, groupChanges);
            }
        }

        private FrontProductHolder CreateHolder(
            FrontProductEntity frontProduct, FrontGroupHolder group) {
            var result = new FrontProductHolder(frontProduct) {
                Group = group
            };
            // Each product holder is subscribed here, so every Exportable change it reports
            // reaches the server through Holder_PropertyChanged.
            result.PropertyChanged += Holder_PropertyChanged;
            return result;
        }

        /// <summary>
        /// Example: checking product P in group B under A sends P, then B and A; unchecking P sends
        /// only P.
        /// </summary>
        private void Holder_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (sender is FrontProductHolder frontProduct) {
                if(e.PropertyName == "Exportable") {
                    OnProductChangeTrxComplete(new FrontProductEntity[]{
                        frontProduct.Entity}, frontProduct.Exportable);
                    ProcessExportableProduct(frontProduct, frontProduct.Exportable);
                }
            }
        }

        internal ObservableCollection<FrontGroupHolder> GroupSource { get; } =
            new ObservableCollection<FrontGroupHolder>();

        internal ObservableCollection<FrontProductHolder> ProductSource { get; } =
           new ObservableCollection<FrontProductHolder>();

        /// <summary>
        /// Set by Init; while it is null, received groups and products are not added.
        /// </summary>
        internal Dispatcher Dispatcher { get; set; }

        internal FrontGroupHolder SelectedGroup { get; set; }
    }
}
