#!/usr/bin/env python3
"""Stand-in for the raffle's sign-up sheet: the online script (a Google Apps Script web app) that RaffleLink
(src/Assets/Game/Scripts/Mixed/Link.cs) asks for its participants. It answers GET .../exec with the JSON RaffleLink
reads, {"participantes": [{"email", "timestamp", "alias", "twitter", "wantit"}, ...]}, taken at each request from
a CSV file the user edits (a header row with those five columns, then one sign-up a row).

    python3 stubs/Sorteo/servidor.py [--puerto 8080] [--archivo stubs/Sorteo/participantes.csv]

It listens on 127.0.0.1 only; port 0 takes a free one. Its first line says where it listens. Point the game at it
with SHADOWBRAWLERS_WEB=http://127.0.0.1:<port> (the Unity stand-in then sends its web requests there).
"""
import argparse, csv, json, os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

CAMPOS = ("email", "timestamp", "alias", "twitter", "wantit")


def participantes(archivo):
    with open(archivo, newline="", encoding="utf-8") as f:
        return [{c: (fila.get(c) or "").strip() for c in CAMPOS} for fila in csv.DictReader(f)]


class Script(BaseHTTPRequestHandler):
    archivo = None

    def do_GET(self):
        if not urlsplit(self.path).path.endswith("/exec"):
            self.send_error(404)
            return
        try:
            cuerpo = json.dumps({"participantes": participantes(self.archivo)}, ensure_ascii=False).encode("utf-8")
        except (OSError, csv.Error) as e:
            self.send_error(500, str(e))
            return
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(cuerpo)))
        self.end_headers()
        self.wfile.write(cuerpo)


def main():
    a = argparse.ArgumentParser(description="Stand-in for the raffle's sign-up script.")
    a.add_argument("--puerto", type=int, default=8080)
    a.add_argument("--archivo", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "participantes.csv"))
    args = a.parse_args()
    Script.archivo = args.archivo
    servidor = ThreadingHTTPServer(("127.0.0.1", args.puerto), Script)
    print(f"sorteo: escuchando en http://127.0.0.1:{servidor.server_address[1]} ({args.archivo})", flush=True)
    try:
        servidor.serve_forever()
    except KeyboardInterrupt:
        pass
    servidor.server_close()


if __name__ == "__main__":
    sys.exit(main())
