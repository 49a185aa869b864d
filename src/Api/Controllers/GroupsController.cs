/*
 * Translates between the group manager's text lines, each expected as a number, a space and a
 * name, and a JSON list of number/name pairs for api/groups. GET parses the lines into DTOs. POST
 * formats the list back into newline-joined text and awaits SaveGroupsAsync, turning an
 * InvalidOperationException into 409 Conflict.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Indbo.BLL.GroupManager;
using Microsoft.AspNetCore.Mvc;
using Indbo.Api.Models;

namespace Indbo.Api.Controllers
{
    [ApiController]
    [Route("api/groups")]
    public class GroupsController : ControllerBase
    {
        private readonly IGroupManager _groupManager;

        public GroupsController(IGroupManager groupManager)
        {
            _groupManager = groupManager;
        }

        [HttpGet]
        public ActionResult<List<GroupDto>> GetGroups()
        {
            var groups = _groupManager.GetGroupsAsList()
                .Select((line, index) =>
                {
                    var parts = line?.Split(' ', 2);
                    // A line keeps its own number only when it has a space and its first token is
                    // an integer; otherwise its list position becomes the number. For example "03
                    // Kitchen tools" gives 3 and "Kitchen tools", while "Attic" at index 5 gives 5
                    // and "Attic". A null line gives its index and an empty name.
                    int number = parts != null && parts.Length == 2 && int.TryParse(parts[0], out var n) ? n : index;
                    string name = parts != null && parts.Length == 2 ? parts[1] : (line ?? string.Empty);
                    return new GroupDto { Number = number, Name = name };
                })
                .ToList();

            return Ok(groups);
        }

        [HttpPost]
        public async Task<IActionResult> SaveGroups([FromBody] List<GroupDto> groups)
        {
            // Numbers are zero-padded to at least two digits, so {Number = 3, Name = "Attic"}
            // becomes "03 Attic" and 12 stays "12 …". A null body saves empty text.
            string groupsText = string.Join(
                Environment.NewLine,
                (groups ?? new List<GroupDto>()).Select(x => $"{x.Number:00} {x.Name}"));

            try
            {
                await _groupManager.SaveGroupsAsync(groupsText);
                return Ok();
            }
            catch (InvalidOperationException exception)
            {
                return Conflict(exception.Message);
            }
        }
    }
}
