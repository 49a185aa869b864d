/*
 * Shows totals for all items loaded from the last saved database: one summary row per group plus
 * overall sums of Price and PriceToday and the item count. All figures are computed once in the
 * constructor and are not refreshed later.
 */
using Caliburn.Micro;
using Indbo.BLL.GroupManager;
using Indbo.BLL.ItemManager;
using Indbo.Core.Dialog;
using Indbo.Factories;
using Indbo.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Unity;
using System.Windows;
using System.Text.Json;
using Util;

namespace Indbo.ViewModels;

public class ReportsViewModel : DialogBaseViewModel
{
    private IUnityContainer container;
    private IItemManager itemManager;

    public ObservableCollection<Item> Items { get; set; }
    /// <summary>
    /// One row of the group summary: the group's number and name with the summed prices of its
    /// items.
    /// </summary>
    public class SummaryItem : PropertyChangedBase
    {
        private String name;
        public String Name { get { return name; } set { name = value; NotifyOfPropertyChange(() => Name); } }
        private int group;
        public int Group { get { return group; } set { group = value; NotifyOfPropertyChange(() => Group); } }
        private double sumPrice;
        public double SumPrice { get { return sumPrice; } set { sumPrice = value; NotifyOfPropertyChange(() => SumPrice); } }
        private double sumPriceToday;
        public double SumPriceToday { get { return sumPriceToday; } set { sumPriceToday = value; NotifyOfPropertyChange(() => SumPriceToday); } }
    }

    /// <summary>
    /// Assigned through the field, so no change notification is raised; the view reads the rows
    /// when it first binds.
    /// </summary>
    private ObservableCollection<SummaryItem> groupSummaryItems;
    public ObservableCollection<SummaryItem> GroupSummaryItems
    {
        get { return groupSummaryItems; }
        set { groupSummaryItems = value; }
    }

    /// <summary>
    /// Items must be loaded before either summary, since both read them.
    /// </summary>
    public ReportsViewModel(IItemManager itemManager, IUnityContainer container)
    {
        this.itemManager = itemManager;
        this.container = container;

        Items = itemManager.LoadItemsFromLastSavedDB();
        CalculateAndShowGroupSummary();

        ShowCloseButton = false;
        DisplayName = Properties.Resources.ReportsViewTitle;

        ShowSummary();
    }

    private double sumPriceAllItems;
    public double SumAllPriceItems
    {
        get { return sumPriceAllItems; }
        set
        {
            sumPriceAllItems = value;
            NotifyOfPropertyChange(() => SumAllPriceItems);
        }
    }

    private double sumPriceTodayAllItems;
    public double SumAllPriceTodayItems
    {
        get { return sumPriceTodayAllItems; }
        set
        {
            sumPriceTodayAllItems = value;
            NotifyOfPropertyChange(() => SumAllPriceTodayItems);
        }
    }

    private int countOfAllItems;
    public int CountOfAllItems
    {
        get { return countOfAllItems; }
        set
        {
            countOfAllItems = value;
            NotifyOfPropertyChange(() => CountOfAllItems);
        }
    }

    /// <summary>
    /// Groups are imported before mapping so each row gets its current name. Items sharing a group
    /// become one row, e.g. two items in group 3 priced 100 and 250 give SumPrice 350.
    /// </summary>
    public void CalculateAndShowGroupSummary()
    {
        // Ellers vises de gamle data i første sidevisning
        IGroupManager groupManager = container.Resolve<IGroupManager>();
        groupManager.ImportGroupsFromCsv("lastSavedDbDir");

        var summary = Items.GroupBy(item => new { item.Group })
            .Select(x => new SummaryItem()
            {
                Group = x.First().Group,
                SumPrice = x.Sum(y => y.Price),
                SumPriceToday = x.Sum(y => y.PriceToday),
                Name = groupManager.MapGroupFromNumberToString(x.First().Group)
            });
        groupSummaryItems = new ObservableCollection<SummaryItem>(summary);
    }

    /// <summary>
    /// Totals go through the property setters so the bound fields update; an empty collection gives
    /// zeros.
    /// </summary>
    private void ShowSummary()
    {
        double sumPrice = 0;
        double sumPriceToday = 0;
        foreach (var item in Items)
        {
            sumPrice += item.Price;
            sumPriceToday += item.PriceToday;
        }
        SumAllPriceItems = sumPrice;
        SumAllPriceTodayItems = sumPriceToday;
        CountOfAllItems = Items.Count();
    }
}
