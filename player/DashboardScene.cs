// The Dashboard scene: the project grid in a scroll view, its control panel, the create and rename windows.
using TelneMex.UI.CreateProject;
using TelneMex.UI.Dashboard;
using TelneMex.UI.Rename;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>
    /// Builds the Dashboard scene in code, under one root object.
    /// </summary>
    public static class DashboardScene
    {
        /// <summary>
        /// Creates the shared objects first, the grid Content and the Viewport. Several controllers
        /// are handed them by field name through Set, which needs the values to exist when it is
        /// called.
        /// </summary>
        public static void Build()
        {
            var root = Node("Dashboard").transform;
            Add<EventSystem>("EventSystem", root);

            var scroll = Add<ScrollRect>("Scroll", root);
            var viewport = (RectTransform)Node("Viewport", scroll.transform).transform;
            viewport.sizeDelta = new Vector2(1280, 720);
            var grid = Add<GridLayoutGroup>("Content", viewport);
            // The column count is fixed, and constraintCount keeps its default.
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.cellSize = new Vector2(275, 225);
            grid.spacing = new Vector2(35, 35);
            var content = (RectTransform)grid.transform;
            // Without these links the ScrollRect has nothing to scroll.
            scroll.content = content;
            scroll.viewport = viewport;

            var group = Add<ControllGroupController>("ControllGroupController", root);

            var panelController = Add<ControllPanelController>("ControllPanelController", root);
            // The panel and its mask object start inactive. The controller holds references to
            // them.
            var panel = Add<ControllPanel>("controllPanel", panelController.transform, false);
            panelController.Set("controllPanel", panel)
                .Set("controllPanelRectTransform", panel.transform)
                .Set("controllPanelMask", Node("controllPanelMask", panelController.transform, false))
                .Set("contentRectTransform", content)
                .Set("scrollRect", scroll)
                .Set("viewportRectTransform", viewport);

            Add<GridContentManager>("GridContentManager", root).Set("gridLayout", grid).Set("viewportTransform", viewport);

            var create = Add<CreateProjectController>("CreateProjectController", root);
            var modal = Add<Image>("_modalImage", create.transform);
            // Only the Image component is disabled; its object stays active.
            modal.enabled = false;
            // The create window starts inactive.
            create.Set("_createProjectWindow", Add<CreateProjectWindow>("_createProjectWindow", create.transform, false))
                .Set("_modalImage", modal);

            var rename = Add<RenameController>("RenameController", root);
            rename.Set("renameWindow", Add<RenameWindow>("renameWindow", rename.transform, false));

            // Added last, because its fields point at the group controller and the grid content
            // built above.
            var dashboard = Add<DashboardController>("DashboardController", root);
            dashboard.Set("controllGroupController", group)
                .Set("content", content)
                .Set("presentationElementTemplate", Add<PresentationElement>("presentationElementTemplate", dashboard.transform, false));
        }
    }
}
