#!/usr/bin/env python3
"""Stand-in for the vendor's servers, reached as an HTTP proxy (http_proxy=http://127.0.0.1:PORT):
api.example/api/ - market data: server time, markets, tickers, candles, 24h price. Prices are
computed from the symbol and the time, so the same symbol and time always give the same price.
updates.example/interface/easyforecast/ - ver.txt and EasyForecast.exe from a folder (EF_UPDATES,
else ./updates); getid.ashx is the licence server and always refuses.
Usage: server.py [PORT]"""
import math, os, sys, time, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

MARKETS = {
    "Binance": {"BTCUSDT": 30000.0, "ETHUSDT": 2000.0, "ETHBTC": 0.065},
    "Bitfinex": {"XMRUSD": 150.0, "LTCBTC": 0.0031},
}
FRAMES = {"5m": 5, "15m": 15, "30m": 30, "1h": 60, "4h": 240, "1d": 1440}
UPDATES = os.environ.get("EF_UPDATES", os.path.join(os.path.dirname(os.path.abspath(__file__)), "updates"))
FMT = "%d.%m.%Y %H:%M:%S"


def num(x):
    return ("%.8f" % x).rstrip("0").rstrip(".").replace(".", ",")


def minute_price(symbol, market, m):
    """Price at whole minute m (minutes since the epoch): waves plus a hashed wobble."""
    seed = zlib.crc32(symbol.encode())
    x = 0.0
    for period, amp in ((10080, 0.08), (1440, 0.04), (240, 0.02), (47, 0.008), (13, 0.004)):
        x += amp * math.sin(2 * math.pi * m / period + seed % period)
    x += (zlib.crc32(("%s%d" % (symbol, m)).encode()) % 1000 - 500) / 500 * 0.002
    return MARKETS[market][symbol] * math.exp(x)


def price(symbol, market, t):
    m = t / 60
    a = minute_price(symbol, market, math.floor(m))
    b = minute_price(symbol, market, math.floor(m) + 1)
    return a + (b - a) * (m - math.floor(m))


def candle(symbol, market, t0, minutes, now):
    """open, close, high, low, volume of the candle opening at t0, running up to now."""
    end = min(t0 + minutes * 60, now)
    points = [price(symbol, market, t) for t in range(int(t0), int(end), 60)] + [price(symbol, market, end)]
    volume = sum(1 + zlib.crc32(("v%s%d" % (symbol, t)).encode()) % 100 for t in range(int(t0), int(end), 300))
    return points[0], points[-1], max(points), min(points), volume


def candles(symbol, market, minutes, q, now):
    step = minutes * 60
    last = now // step * step
    if "count" in q:
        first = last - (int(q["count"]) - 1) * step
        to = last
    else:
        first = time.mktime(time.strptime(q["from"], FMT)) if "from" in q else last - 499 * step
        to = min(last, time.mktime(time.strptime(q["to"], FMT))) if "to" in q else last
        first = max(-(-first // step) * step, to - 999 * step)
    rows = []
    t = first
    while t <= to:
        o, c, h, l, v = candle(symbol, market, t, minutes, now)
        rows.append(";".join([num(o), num(c), num(h), num(l), time.strftime(FMT, time.localtime(t)), num(v)]))
        t += step
    return rows


def api(path, q):
    now = int(time.time())
    if path == "/api/getservertime.ashx":
        return time.strftime(FMT, time.localtime(now))
    if path == "/api/getmarkets.ashx":
        return "\n".join(MARKETS[q["market"]] if "market" in q else MARKETS)
    if path == "/api/gettickers.ashx":
        markets = [q["market"]] if "market" in q else MARKETS
        return "\n".join((s if "market" in q else s + "@" + m) + ";" + num(price(s, m, now))
                           for m in markets for s in MARKETS[m])
    if path == "/api/getcandles.ashx":
        return "\n".join(candles(q["symbol"], q["market"], FRAMES[q["timeframe"]], q, now))
    if path == "/api/analytics/Get24HPrice.ashx":
        rows = [r.split(";") for r in candles(q["symbol"], q["market"], 5, {"from": time.strftime(FMT, time.localtime(now - 86400))}, now)]
        values = [rows[0][0], rows[-1][1], max(rows, key=lambda r: float(r[2].replace(",", ".")))[2],
                  min(rows, key=lambda r: float(r[3].replace(",", ".")))[3]]
        return "\n".join(values)
    return None


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        host = (url.hostname or self.headers.get("Host", "")).split(":")[0]
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        body = None
        try:
            if host == "api.example":
                text = api(url.path, q)
                body = text.encode("utf-8") if text is not None else None
            elif host == "updates.example" and url.path.startswith("/interface/easyforecast/"):
                name = url.path.rsplit("/", 1)[1]
                if name == "getid.ashx":
                    body = b"ERROR"
                elif name in ("ver.txt", "EasyForecast.exe") and os.path.exists(os.path.join(UPDATES, name)):
                    body = open(os.path.join(UPDATES, name), "rb").read()
        except (KeyError, ValueError) as e:
            self.send_error(400, str(e))
            return
        if body is None:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8642), Handler).serve_forever()
