/*
 * Serves item lists for api/items and maps between Item domain objects and ItemDto in both
 * directions with ItemDtoMapper. An optional fileName query selects a named file for loading and
 * saving. Without it, GET uses LoadItemsFromLastSavedDB and POST uses the parameterless
 * StoreItems. POST from-csv returns the items the manager reads from a CSV file.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Indbo.BLL.ItemManager;
using Indbo.Models;
using Microsoft.AspNetCore.Mvc;
using Indbo.Api.Models;

namespace Indbo.Api.Controllers
{
    [ApiController]
    [Route("api/items")]
    public class ItemsController : ControllerBase
    {
        private readonly IItemManager _itemManager;

        public ItemsController(IItemManager itemManager)
        {
            _itemManager = itemManager;
        }

        [HttpGet]
        public ActionResult<List<ItemDto>> GetItems([FromQuery] string? fileName = null)
        {
            ObservableCollection<Item> items;
            if (string.IsNullOrEmpty(fileName))
            {
                items = _itemManager.LoadItemsFromLastSavedDB();
            }
            else
            {
                items = _itemManager.LoadItems(fileName);
            }

            return Ok(items.Select(ItemDtoMapper.ToDto).ToList());
        }

        [HttpPost]
        public IActionResult SaveItems([FromBody] List<ItemDto> items, [FromQuery] string? fileName = null)
        {
            // A null body stores an empty collection rather than failing.
            var collection = new ObservableCollection<Item>((items ?? new List<ItemDto>()).Select(ItemDtoMapper.ToDomain));

            // An empty string is treated like a missing fileName. A false result from the manager
            // becomes 500 with a fixed message; a thrown exception is not caught here.
            bool ok = string.IsNullOrEmpty(fileName)
                ? _itemManager.StoreItems(collection)
                : _itemManager.StoreItems(fileName, collection);

            return ok ? Ok() : StatusCode(500, "Kunne ikke gemme items.");
        }

        [HttpPost("from-csv")]
        public ActionResult<List<ItemDto>> ImportFromCsv([FromQuery] string fileName)
        {
            // Unlike the other actions, this one requires fileName: a missing or empty value gives
            // 400 before the manager is called.
            if (string.IsNullOrEmpty(fileName))
                return BadRequest("fileName påkrævet.");

            var items = _itemManager.LoadItemsFromCsv(fileName);
            return Ok(items.Select(ItemDtoMapper.ToDto).ToList());
        }
    }
}
