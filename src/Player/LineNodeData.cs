 
/*
 * Plain pair of id and path strings, settable by either constructor.
 */
namespace RalvoRo.PlayerCore.Player {
public class LineNodeData {
        public string id;
        public string path;
        public LineNodeData(){

        }
        public LineNodeData(string id,string path){
            this.id=id;
            this.path=path;
        }
    }    
}
